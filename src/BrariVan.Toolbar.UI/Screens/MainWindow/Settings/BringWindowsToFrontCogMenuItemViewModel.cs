/*
 * A cog-menu item whose command queues a feature-usage event and then calls BringToFront on every
 * instance of every running application, one after another, on the calling thread.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// Brings the windows of every running application instance to the front. The main window's
    /// BringAllViewsToFrontCommand finds this item by its text.
    /// </summary>
    [ManualRegistration]
    public class BringWindowsToFrontCogMenuItemViewModel : BaseCogMenuItemViewModel, IBringWindowsToFrontCogMenuItemViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger<BringWindowsToFrontCogMenuItemViewModel>();
        private readonly AwaitableActionCommand<ModifierKeys> _command;

        public BringWindowsToFrontCogMenuItemViewModel(IRunningApplicationRepository runningApplicationRepository, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _command = new AwaitableActionCommand<ModifierKeys>(keys =>
            {
                autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.CogMenu, CogMenuCategoryConstants.InvokeActionKey, CogMenuCategoryConstants.BringAllViewsToFront));
                // Instances of all running applications are flattened into a single sequence and
                // visited in the repository's order. The modifier keys argument is not used.
                foreach (var instance in runningApplicationRepository.GetRunningApplications().SelectMany(app => app.Instances))
                {
                    // One window that fails to come forward does not stop the others.
                    try
                    {
                        instance.BringToFront();
                    }
                    catch (Exception e)
                    {
                        Log.Warn("Failed to bring a running application to front", e);
                    }
                }
                // All the work is synchronous, so the command gets an already completed task.
                return TaskHelper.CompletedTask;
            });

            // The main window's lookup depends on this literal. Changing it here alone breaks that
            // lookup.
            Text = "Bring all Views to Front";
        }

        public override IAsyncCommand<ModifierKeys> Command => _command;
    }
}
