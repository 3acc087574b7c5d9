/*
 * Sends logs while reporting progress through a feedback view model. SendLogs shows a sending
 * message, ships the logs, then shows a success or error message, returning true or false instead
 * of throwing. ShowSendLogsAsync opens a message box without awaiting it and forwards the SendLogs
 * task from its callback to a TaskCompletionSource. The returned task therefore completes when
 * sending ends, not when the dialog closes. ShowSendLogs discards that task, and
 * PrepareLogsForSending logs failures and swallows them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using static BrariVan.Toolbar.Foundation.UI.UserMessageService.UserMessageType;

namespace BrariVan.Toolbar.UI.Services.SendLogsService
{
    internal sealed class SendLogsService : ISendLogsService
    {
        private static readonly ILog Log = LogManager.GetLogger<SendLogsService>();
        private readonly ILogShippingService _logShippingService;
        private readonly IUserMessageService _userMessageService;
        private readonly IMessageBoxService _messageBoxService;


        public SendLogsService(
            ILogShippingService logShippingService,
            IUserMessageService userMessageService,
            IMessageBoxService messageBoxService)
        {
            _logShippingService = logShippingService;
            _userMessageService = userMessageService;
            _messageBoxService = messageBoxService;
        }


        public async Task<bool> SendLogs(IFeedbackViewModel viewModel, string text, LogSource source)
        {
            var feedbackSentMessage = _userMessageService.GetMessage(SendingLogs);
            viewModel.ApplyUserMessage(feedbackSentMessage);

            try
            {
                await _logShippingService.SendAllLogsOrShowInFolder(text, source);

                var feedbackConfirmationMessage = _userMessageService.GetMessage(SuccessOnSendLogs);
                viewModel.ApplyUserMessage(feedbackConfirmationMessage);
                return true;
            }
            catch (Exception e)
            {
                // A full disk gets its own message, formatted with "send logs"; every other
                // failure gets the generic send error message.
                var feedbackErrorMessage = e.IsDiskFull()
                    ? _userMessageService.GetMessage(ErrorInsufficientDiskSpace, "send logs")
                    : _userMessageService.GetMessage(ErrorOnSendLogs);
                viewModel.ApplyUserMessage(feedbackErrorMessage);

                Log.Warn("An error occurred while sending logs.", e);
                return false;
            }
        }

        public void ShowSendLogs(string text, LogSource source)
        {
            TaskHelper.IgnoreAwait(ShowSendLogsAsync(text, source));
        }

        public Task ShowSendLogsAsync(string text, LogSource source)
        {
            // The returned task completes only after the message box has run the callback below
            // and SendLogs has finished.
            var sendLogTaskCompletionSource = new TaskCompletionSource<bool>();

            _messageBoxService.ShowAndForget(
                _userMessageService.GetMessage(SendingLogs),
                vm =>
                {
                    var task = SendLogs(vm, text, source);
                    task.ContinueWith(t =>
                    {
                        // SendLogs catches Exception itself, so the result branch is the usual
                        // one; the fault and cancel branches forward whatever still escapes.
                        if (task.Exception != null)
                        {
                            sendLogTaskCompletionSource.SetException(task.Exception);
                        }
                        else if (task.IsCanceled)
                        {
                            sendLogTaskCompletionSource.SetCanceled();
                        }
                        else
                        {
                            sendLogTaskCompletionSource.SetResult(task.Result);
                        }
                    });
                    TaskHelper.IgnoreAwait(task);
                });

            return sendLogTaskCompletionSource.Task;
        }

        public async Task PrepareLogsForSending(LogSource source)
        {
            try
            {
                // The description text is fixed; only the log source varies between callers.
                await _logShippingService.PrepareLogsForSending("Toolbar NG: Logs from error dialog", source);
            }
            catch (Exception e)
            {
                Log.Warn("An error occurred while preparing logs for send.", e);
            }
        }
    }
}
