using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Shutdown;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;

namespace BrariVan.Toolbar.Lite.UI
{
    /// <summary>
    /// Lite runs the secondary account's apps, so closing it asks the secondary-toolbar question
    /// ("Do You Want to Close Secondary Apps?"); only the primary button confirms.
    /// </summary>
    internal sealed class LiteConfirmationOnToolbarShutdownDialogFactory : IConfirmationOnToolbarShutdownDialogFactory
    {
        private readonly Func<IUserMessageService> _userMessageServiceFactory;

        public LiteConfirmationOnToolbarShutdownDialogFactory(Func<IUserMessageService> userMessageServiceFactory)
        {
            _userMessageServiceFactory = userMessageServiceFactory;
        }

        public async Task<bool> ShowCloseConfirmationDialog()
        {
            var answer = await _userMessageServiceFactory().Show(UserMessageType.ConfirmationOnCloseToolbarSecondary);
            return answer == PopupResult.PrimaryButton;
        }
    }
}
