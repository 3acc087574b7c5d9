using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.UI.Services.SendLogsService;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// Opens the send-logs dialog; the logs are marked as coming from the cog menu.
    /// </summary>
    [ManualRegistration]
    public class SendLogsCogMenuItemViewModel : BaseCogMenuItemViewModel, ISendLogsCogMenuItemViewModel
    {
        private readonly AwaitableActionCommand<ModifierKeys> _command;

        public SendLogsCogMenuItemViewModel(ISendLogsService sendLogsService, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _command = new AwaitableActionCommand<ModifierKeys>(keys =>
            {
                autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.CogMenu, CogMenuCategoryConstants.InvokeActionKey, CogMenuCategoryConstants.SendLogs));
                // The dialog's own send reports its result, so the command does not wait for it.
                sendLogsService.ShowSendLogs("Toolbar NG: Logs sent by user from cog menu", LogSource.CogMenu);
                return TaskHelper.CompletedTask;
            });

            Text = CogMenuCategoryConstants.SendLogs;
        }

        public override IAsyncCommand<ModifierKeys> Command => _command;
    }
}
