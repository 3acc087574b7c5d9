/*
 * Provides a checkable cog-menu item that switches whether the toolbar starts with Windows. Once
 * the autostart service's Initialize task completes, it subscribes to IsAutostartEnabled and
 * copies each value into IsChecked. Running the command publishes a usage event and asks the
 * service to set the opposite of the current checked state; the command never changes IsChecked
 * directly.
 */
using System;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Model.Autostart;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using GenericFeatureEvents = BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    [ManualRegistration]
    class AutostartToolbarCogMenuItemViewModel: BaseCogMenuItemViewModel, IAutostartToolbarCogMenuItemViewModel
    {
        readonly IAutostartService _autostartService;
        readonly AwaitableActionCommand<ModifierKeys> _command;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;

        private static readonly ILog Log = LogManager.GetLogger<AutostartToolbarCogMenuItemViewModel>();


        public AutostartToolbarCogMenuItemViewModel(IAutostartService autostartService, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _autostartService = autostartService;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            // The modifier keys are ignored, and IsChecked is read when the command runs, not when
            // it is built.
            _command = new AwaitableActionCommand<ModifierKeys>(keys => ExecuteChangeAutostartToolbar(IsChecked));
            Tooltip = "Start LanriTia when I start Windows";
            Text = "Autostart Toolbar";
            IsCheckable = true;
            // ContinueWith runs the subscription whether Initialize completed or faulted. Until
            // the first value arrives, IsChecked keeps its default of false.
            _autostartService.Initialize().ContinueWith(t => _autostartService.IsAutostartEnabled.Subscribe(IsAutostartEnabledChanged));
        }

        private void IsAutostartEnabledChanged(bool isAutostartEnabled)
        {
            IsChecked = isAutostartEnabled;
        }

        public override IAsyncCommand<ModifierKeys> Command
        {
            get { return _command; }
        }

        /// <summary>
        /// isChecked is the state before the toggle. When it is true, autostart was on, so
        /// "Disabled" is recorded and SetAutostart(false) follows. The event is queued before the
        /// await, so it is sent even if setting autostart fails.
        /// </summary>
        async Task ExecuteChangeAutostartToolbar(bool isChecked)
        {
            if (isChecked)
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(GenericFeatureEvents.FeatureUsageEvent.Create(GenericFeatureEvents.FeatureCategories.CogMenu, "Disabled", "Autostart Toolbar"));
            }
            else
            {
                _autopushAnalyticServiceClient.EnqueueEventPublish(GenericFeatureEvents.FeatureUsageEvent.Create(GenericFeatureEvents.FeatureCategories.CogMenu, "Enabled", "Autostart Toolbar"));
            }
            await _autostartService.SetAutostart(!IsChecked);
        }
    }
}
