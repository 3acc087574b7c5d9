/*
 * Log-sending contract keyed by LogSource: prepare logs, send them with text through a feedback
 * view model for a bool result, or show the send-logs prompt synchronously or asynchronously.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.LogShipping;

namespace BrariVan.Toolbar.UI.Services.SendLogsService
{
    public interface ISendLogsService
    {
        Task<bool> SendLogs(IFeedbackViewModel viewModel, string text, LogSource source);
        void ShowSendLogs(string text, LogSource source);

        Task PrepareLogsForSending(LogSource source);

        Task ShowSendLogsAsync(string text, LogSource source);
    }
}
