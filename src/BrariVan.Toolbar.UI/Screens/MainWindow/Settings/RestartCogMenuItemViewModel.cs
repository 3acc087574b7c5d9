/*
 * A cog-menu item that queues a feature-usage event and then starts an asynchronous toolbar
 * restart on the thread pool. If an update is pending, it passes along that update's folder choice
 * and target package version.
 */
using System;
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.RestartService;
using BrariVan.Toolbar.Model.ToolbarUpdater;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// Restarts the toolbar through the restart service (which asks for confirmation); a pending
    /// update's folder and version are used, as for other user restarts.
    /// </summary>
    [ManualRegistration]
    public class RestartCogMenuItemViewModel : BaseCogMenuItemViewModel, IRestartCogMenuItemViewModel
    {
        private readonly AwaitableActionCommand<ModifierKeys> _command;

        public RestartCogMenuItemViewModel(Lazy<IRestartToolbarService> restartToolbarService, IBackgroundUpdateNotifications toolbarUpdateNotifications, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _command = new AwaitableActionCommand<ModifierKeys>(keys =>
            {
                autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.CogMenu, CogMenuCategoryConstants.InvokeActionKey, CogMenuCategoryConstants.Restart));
                // The folder flag is true only when a restart is required and its settings ask for
                // a new folder. With no pending update the flag is false.
                var useNewFolder = toolbarUpdateNotifications.IsRestartRequired(out var restartSettings) && restartSettings.UseNewFolder;
                // For example, a pending update with UseNewFolder set restarts in the new folder
                // at that update's target version. With no pending update, restartSettings may be
                // null, and the version falls to null through the ?. operator.
                return TaskHelper.RunOnThreadPool(() => restartToolbarService.Value.RestartAsync(
                    ShutdownReason.RestartFromToolbarGearMenu,
                    useNewFolder,
                    restartSettings?.TargetToolbarPackageVersion));
            });

            Text = CogMenuCategoryConstants.Restart;
        }

        public override IAsyncCommand<ModifierKeys> Command => _command;
    }
}
