/*
 * A cog-menu item that queues a feature-usage event and then shows the downloads view model
 * through the single-instance window service under the title "Downloads". It hands that service
 * the same view model instance it received at construction on every invocation.
 */
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SingleInstance;
using BrariVan.Toolbar.WebApps.Download;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// Opens the downloads window (one instance, shared with the download manager).
    /// </summary>
    [ManualRegistration]
    public class DownloadsCogMenuItemViewModel : BaseCogMenuItemViewModel, IDownloadsCogMenuItemViewModel
    {
        private readonly AwaitableActionCommand<ModifierKeys> _command;

        public DownloadsCogMenuItemViewModel(IDownloadsViewModel downloadsViewModel, ISingleInstanceWindowService<IDownloadsViewModel> singleInstanceWindowService, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _command = new AwaitableActionCommand<ModifierKeys>(keys =>
            {
                autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.CogMenu, CogMenuCategoryConstants.InvokeActionKey, CogMenuCategoryConstants.Downloads));
                // The single-instance service is given the same view model object each time.
                // Showing is synchronous, so the command completes immediately afterwards.
                singleInstanceWindowService.Show(downloadsViewModel, "Downloads");
                return TaskHelper.CompletedTask;
            });

            Text = CogMenuCategoryConstants.Downloads;
        }

        public override IAsyncCommand<ModifierKeys> Command => _command;
    }
}
