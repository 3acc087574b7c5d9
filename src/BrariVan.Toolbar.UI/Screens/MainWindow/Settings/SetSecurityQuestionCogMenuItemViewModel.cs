/*
 * A cog-menu item whose command queues a feature-usage event and then returns the password
 * service's task that opens the set-security-question site. The awaitable command awaits that
 * task.
 */
using System;
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Services.PasswordServices;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// Opens the set-security-question page through the password service.
    /// </summary>
    [ManualRegistration]
    public class SetSecurityQuestionCogMenuItemViewModel : BaseCogMenuItemViewModel, ISetSecurityQuestionCogMenuItemViewModel
    {
        private readonly AwaitableActionCommand<ModifierKeys> _command;

        /// <summary>
        /// Lazy delays creating the password service until the item is first invoked.
        /// </summary>
        public SetSecurityQuestionCogMenuItemViewModel(Lazy<IPasswordService> passwordService, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _command = new AwaitableActionCommand<ModifierKeys>(keys =>
            {
                autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.CogMenu, CogMenuCategoryConstants.InvokeActionKey, CogMenuCategoryConstants.SetSecurityQuestion));
                // The event is queued before this call, so it is recorded even if opening the site
                // fails. The modifier keys passed to the command are not used.
                return passwordService.Value.TryOpenSetSecurityQuestionSite();
            });

            Text = CogMenuCategoryConstants.SetSecurityQuestion;
        }

        public override IAsyncCommand<ModifierKeys> Command => _command;
    }
}
