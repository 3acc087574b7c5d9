/*
 * A cog-menu item whose command queues a feature-usage event and then opens the support contact
 * details on the thread pool. It returns that task for the command to await.
 */
using System;
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// Opens the support contact details.
    /// </summary>
    [ManualRegistration]
    public class ContactsCogMenuItemViewModel : BaseCogMenuItemViewModel, IContactsCogMenuItemViewModel
    {
        private readonly AwaitableActionCommand<ModifierKeys> _command;

        /// <summary>
        /// The support service comes from a factory that is called each time the item is invoked,
        /// not once at construction.
        /// </summary>
        public ContactsCogMenuItemViewModel(Func<ISupportService> supportServiceFactory, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _command = new AwaitableActionCommand<ModifierKeys>(keys =>
            {
                autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.CogMenu, CogMenuCategoryConstants.InvokeActionKey, CogMenuCategoryConstants.Contacts));
                // The factory call and OpenContactDetailsAsync both run on the thread pool, so
                // neither blocks the UI thread.
                return TaskHelper.RunOnThreadPool(() => supportServiceFactory().OpenContactDetailsAsync());
            });

            Text = CogMenuCategoryConstants.Contacts;
        }

        public override IAsyncCommand<ModifierKeys> Command => _command;
    }
}
