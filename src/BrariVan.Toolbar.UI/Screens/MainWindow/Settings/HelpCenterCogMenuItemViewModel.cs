/*
 * Backs the cog-menu item labelled Help. Its command first queues a feature-usage analytics event,
 * then opens the help center through a support service taken from a factory on the thread pool.
 * Any exception while opening is written to the console and swallowed, so the awaited command
 * still completes normally.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using FeatureCategories = BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents.FeatureCategories;
using GenericFeatureEvents = BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    [ManualRegistration]
    public class HelpCenterCogMenuItemViewModel : BaseCogMenuItemViewModel, IHelpCenterCogMenuItemViewModel
    {
        private readonly Func<ISupportService> _supportServiceFactory;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly AwaitableActionCommand<ModifierKeys> _command;

        public HelpCenterCogMenuItemViewModel(Func<ISupportService> supportServiceFactory, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _supportServiceFactory = supportServiceFactory;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;

            // The modifier keys passed to the command are ignored. The analytics event is queued
            // before the help center opens, so it is recorded even when opening fails.
            _command = new AwaitableActionCommand<ModifierKeys>(keys =>
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(GenericFeatureEvents.FeatureUsageEvent.Create(FeatureCategories.CogMenu, "Invoked", "Support Material"));
                return ShowHelpCenter();
            });

            Text = "Help";
        }

        private async Task ShowHelpCenter()
        {
            try
            {
                // The factory is called on every run, inside the thread-pool work rather than on
                // the caller's thread.
                await TaskHelper.RunOnThreadPool(() => _supportServiceFactory().OpenHelpCenterAsync());
            }
            catch (Exception err)
            {
                Console.WriteLine(err);
            }
        }

        public override IAsyncCommand<ModifierKeys> Command { get { return _command; } }
    }
}
