/*
 * A cog-menu item whose command queues a feature-usage event and then returns the chat process
 * manager's ShowChat task, which the command awaits. The modifier keys passed to the command are
 * ignored.
 */
using System.Windows.Input;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Services.Chat;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// Opens the support chat window, starting the chat process when it is not running.
    /// </summary>
    [ManualRegistration]
    public class ChatCogMenuItemViewModel : BaseCogMenuItemViewModel, IChatCogMenuItemViewModel
    {
        private readonly AwaitableActionCommand<ModifierKeys> _command;

        public ChatCogMenuItemViewModel(IChatProcessManager chatProcessManager, IAutopushAnalyticServiceClient autopushAnalyticServiceClient)
        {
            _command = new AwaitableActionCommand<ModifierKeys>(keys =>
            {
                autopushAnalyticServiceClient.EnqueueEventPublish(FeatureUsageEvent.Create(FeatureCategories.CogMenu, CogMenuCategoryConstants.InvokeActionKey, CogMenuCategoryConstants.Chat));
                // The returned task is the command's result, so a failure in ShowChat surfaces
                // through the awaitable command rather than here.
                return chatProcessManager.ShowChat();
            });

            Text = CogMenuCategoryConstants.Chat;
        }

        public override IAsyncCommand<ModifierKeys> Command => _command;
    }
}
