/*
 * Routes a dialog request from a WebView2 browser either to the UI process or to a native message
 * box. ShowDialog gives each request a new Guid and stores a TaskCompletionSource under it. It
 * converts the WPF-typed descriptor into a WebBrowserDialogDescriptorDto and asks the host
 * callback to show it, and the caller then awaits that completion source. OnDialogClosed is the
 * other half: when the UI process reports a result with the same Guid, it removes the entry and
 * completes the awaited task. A negative browser id, a false reply from the host or an exception
 * while sending all lead to a local MessageBox instead.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.WebBrowsers.Chromium.Common;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Dialogs
{
    /// <summary>
    /// Host-side dialog service for the WebView2 sub-process: it sends a descriptor back to the
    /// UI process via the host callback, and — when the UI process does not show it — falls back
    /// to a native <see cref="MessageBox"/>.
    /// </summary>
    [ManualRegistration]
    internal sealed class WebView2DialogService : IWebView2DialogService, IWebView2DialogResolver
    {
        private static readonly ILog Log = LogManager.GetLogger<WebView2DialogService>();

        private readonly IWebBrowserHostCallbackAdaptor _host;
        /// <summary>
        /// Pending out-of-process dialogs, keyed by dialog id. ShowDialog writes entries, and
        /// OnDialogClosed, which can run on another thread, reads and removes them, so the
        /// dictionary is concurrent.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, TaskCompletionSource<MessageBoxResult>> _openedDialogs =
            new ConcurrentDictionary<Guid, TaskCompletionSource<MessageBoxResult>>();

        public WebView2DialogService(IWebBrowserHostCallbackAdaptor host)
        {
            _host = host;
        }

        /// <summary>
        /// Sends the descriptor to the UI process and awaits its reply. If the UI process does not
        /// show it (TryShowDialog → false), falls back to a native <see cref="MessageBox"/>.
        /// </summary>
        public async Task<MessageBoxResult> ShowDialog(int browserId, WebView2DialogDescriptor dialogDescriptor)
        {
            bool handled;
            // A negative browser id skips the UI process entirely and goes straight to the local
            // message box at the end of the method.
            if (browserId < 0)
            {
                handled = false;
            }
            else
            {
                Guid dialogId = Guid.NewGuid();
                TaskCompletionSource<MessageBoxResult> taskCompletionSource = new TaskCompletionSource<MessageBoxResult>();
                try
                {
                    // Convert throws ArgumentOutOfRangeException for enum values it does not map,
                    // and the outer catch turns that into the local message box fallback.
                    WebBrowserDialogDescriptorDto dialogDescriptorDto = new WebBrowserDialogDescriptorDto
                    {
                        Id = dialogId,
                        Title = dialogDescriptor.Title,
                        Caption = dialogDescriptor.Caption,
                        Content = dialogDescriptor.Content,
                        Button = Convert(dialogDescriptor.Button),
                        YesButtonText = dialogDescriptor.YesButtonText,
                        NoButtonText = dialogDescriptor.NoButtonText,
                        CancelButtonText = dialogDescriptor.CancelButtonText,
                        OkButtonText = dialogDescriptor.OkButtonText,
                        Image = Convert(dialogDescriptor.Image),
                        DefaultResult = Convert(dialogDescriptor.DefaultResult)
                    };
                    Log.InfoFormat("WebView2 Browser {0} showing dialog {1}", browserId, dialogDescriptorDto);
                    // The completion source is registered before TryShowDialog is called, so a
                    // result arriving during or right after the call already finds its entry.
                    _openedDialogs[dialogId] = taskCompletionSource;
                    try
                    {
                        // handled becomes true when TryShowDialog returns false, which means the
                        // local message box must be shown. A true reply from the host leaves it
                        // false, and the caller waits on the completion source.
                        handled = !_host.TryShowDialog(browserId, dialogDescriptorDto);
                    }
                    catch
                    {
                        // Removes the entry when sending throws, so nothing waits on a completion
                        // source that will never be completed; the rethrow reaches the outer
                        // catch.
                        _openedDialogs.TryRemove(dialogId, out taskCompletionSource);
                        throw;
                    }
                }
                catch (Exception e)
                {
                    Log.ErrorFormat("WebView2 exception while showing out-of-process dialog", e, Array.Empty<object>());
                    handled = true;
                }

                // Example: the host returns true, handled is false, and the result is whatever
                // OnDialogClosed later sets. If the host returns false or throws, handled is true
                // and the result comes from MessageBox.Show.
                Task<MessageBoxResult> task = handled ? ShowMessageBox(dialogDescriptor) : taskCompletionSource.Task;
                MessageBoxResult result = await task.ConfigureAwait(false);
                Log.InfoFormat("WebView2 dialog {0} completed with result {1}", dialogId, result);
                return result;
            }

            return await ShowMessageBox(dialogDescriptor).ConfigureAwait(false);
        }

        private Task<MessageBoxResult> ShowMessageBox(WebView2DialogDescriptor dialogDescriptor)
        {
            // MessageBox.Show is handed to TaskHelper.ScheduleOnThreadPool and its result is
            // returned as a task. DefaultDesktopOnly shows the box on the active desktop without
            // an owner window.
            return TaskHelper.ScheduleOnThreadPool(
                () => MessageBox.Show(dialogDescriptor.Content, dialogDescriptor.Title, dialogDescriptor.Button,
                    dialogDescriptor.Image, dialogDescriptor.DefaultResult, MessageBoxOptions.DefaultDesktopOnly));
        }

        public void OnDialogClosed(WebBrowserDialogResultDto result)
        {
            Log.InfoFormat("WebView2 dialog {0} result received: {1}", result.Id, result.Status);
            // TryRemove makes each result count once: a repeated or unknown id finds no entry and
            // only logs a warning.
            if (_openedDialogs.TryRemove(result.Id, out TaskCompletionSource<MessageBoxResult> taskCompletionSource))
            {
                // The status is mapped back to a MessageBoxResult. An unmapped status makes
                // Convert throw here, before the task is completed.
                TaskHelper.TrySetResultOnThreadPool(taskCompletionSource, Convert(result.Status));
                return;
            }

            Log.WarnFormat("WebView2 cannot find opened dialog {0}", result.Id);
        }

        private WebBrowserDialogImageType Convert(MessageBoxImage image)
        {
            switch (image)
            {
                // In WPF, Error and Stop share Hand's value, Warning shares Exclamation's and
                // Information shares Asterisk's, so these five cases cover every defined
                // MessageBoxImage.
                case MessageBoxImage.None:
                    return WebBrowserDialogImageType.None;
                case MessageBoxImage.Hand:
                    return WebBrowserDialogImageType.Error;
                case MessageBoxImage.Question:
                    return WebBrowserDialogImageType.Question;
                case MessageBoxImage.Exclamation:
                    return WebBrowserDialogImageType.Warning;
                case MessageBoxImage.Asterisk:
                    return WebBrowserDialogImageType.Information;
                default:
                    throw new ArgumentOutOfRangeException(nameof(image), image, null);
            }
        }

        private WebBrowserDialogButtonType Convert(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OK:
                    return WebBrowserDialogButtonType.Ok;
                case MessageBoxButton.OKCancel:
                    return WebBrowserDialogButtonType.OkCancel;
                case MessageBoxButton.YesNoCancel:
                    return WebBrowserDialogButtonType.YesNoCancel;
                case MessageBoxButton.YesNo:
                    return WebBrowserDialogButtonType.YesNo;
                default:
                    throw new ArgumentOutOfRangeException(nameof(button), button, null);
            }
        }

        /// <summary>
        /// Used for the descriptor's DefaultResult and maps the five MessageBoxResult values one to
        /// one. The inverse overload below maps results coming back from the UI process.
        /// </summary>
        private WebBrowserDialogResultStatus Convert(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.None:
                    return WebBrowserDialogResultStatus.None;
                case MessageBoxResult.OK:
                    return WebBrowserDialogResultStatus.Ok;
                case MessageBoxResult.Cancel:
                    return WebBrowserDialogResultStatus.Cancel;
                case MessageBoxResult.Yes:
                    return WebBrowserDialogResultStatus.Yes;
                case MessageBoxResult.No:
                    return WebBrowserDialogResultStatus.No;
                default:
                    throw new ArgumentOutOfRangeException(nameof(result), result, null);
            }
        }

        private MessageBoxResult Convert(WebBrowserDialogResultStatus result)
        {
            switch (result)
            {
                case WebBrowserDialogResultStatus.None:
                    return MessageBoxResult.None;
                case WebBrowserDialogResultStatus.Ok:
                    return MessageBoxResult.OK;
                case WebBrowserDialogResultStatus.Cancel:
                    return MessageBoxResult.Cancel;
                case WebBrowserDialogResultStatus.Yes:
                    return MessageBoxResult.Yes;
                case WebBrowserDialogResultStatus.No:
                    return MessageBoxResult.No;
                default:
                    throw new ArgumentOutOfRangeException(nameof(result), result, null);
            }
        }
    }
}
