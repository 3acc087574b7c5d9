/*
 * Turns a plain three-string message into a success-styled, topmost UserMessage with a single "Ok"
 * button and no close cross, and passes it to the message box service.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
    public class MessageBoxBridge : IMessageBoxBridge
    {
        private readonly IMessageBoxService _messageBoxService;

        public MessageBoxBridge(IMessageBoxService messageBoxService)
        {
            _messageBoxService = messageBoxService;
        }

        public void ShowMessage(string windowTitle, string messageTitle, string message)
        {
            var feedbackUserMessage = new UserMessage(windowTitle, messageTitle, message, FeedbackIcon.Success, "description", "Ok", null, true, true, FeedbackLinks.None);
            // Format runs with no arguments, so a brace placeholder in the title or message makes
            // string.Format throw.
            feedbackUserMessage.Format();
            _messageBoxService.Show(feedbackUserMessage);
        }
    }
}
