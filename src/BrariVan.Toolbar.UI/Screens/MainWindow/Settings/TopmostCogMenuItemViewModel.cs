/*
 * A checkable cog-menu item bound to the topmost toolbar service. Invoking it flips the service's
 * current state and logs an enable or disable event. The check mark is set from the service at
 * construction and on every TopMostChanged event, not by the command itself.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// Check item that keeps the toolbar on top of other windows; the check mark follows the
    /// topmost service.
    /// </summary>
    [ManualRegistration]
    class TopmostCogMenuItemViewModel : BaseCogMenuItemViewModel, ITopmostCogMenuItemViewModel
    {
        private readonly ITopmostToolbarService _topmostToolbarService;
        private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly AwaitableActionCommand<ModifierKeys> _command;

        public TopmostCogMenuItemViewModel(ITopmostToolbarService topmostToolbarService, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _topmostToolbarService = topmostToolbarService;
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            // The command ignores the modifier keys and always toggles relative to the service's
            // current value.
            _command = new AwaitableActionCommand<ModifierKeys>(keys => ToggleTopmost());

            Text = CogMenuCategoryConstants.AlwaysOnTop;
            IsCheckable = true;
            // Seeds the check mark so that it is correct before any change event arrives.
            IsChecked = _topmostToolbarService.IsTopmost;
            // This handler is an anonymous lambda and is never detached, so the item stays
            // subscribed for as long as the service keeps it.
            _topmostToolbarService.TopMostChanged += () => IsChecked = _topmostToolbarService.IsTopmost;
        }

        public override IAsyncCommand<ModifierKeys> Command => _command;

        private Task ToggleTopmost()
        {
            // For example, if the service is topmost, topmost becomes false and a disable event is
            // queued.
            var topmost = !_topmostToolbarService.IsTopmost;
            _autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.CogMenu,
                topmost ? CogMenuCategoryConstants.EnableActionKey : CogMenuCategoryConstants.DisableActionKey,
                CogMenuCategoryConstants.AlwaysOnTop));
            // IsChecked is not set here. It updates when the service raises TopMostChanged.
            return _topmostToolbarService.SetTopmost(topmost);
        }
    }
}
