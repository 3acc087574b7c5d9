using BrariVan.Toolbar.Foundation.UI.Dialogs;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace BrariVan.Toolbar.Foundation.UI.UserMessageService
{
    /// <summary>
    /// Shows predefined or custom user messages as popups.
    /// </summary>
    public interface IUserMessageService
    {
        /// <summary>
        /// Parameters fill the message's placeholders; the result is null when the popup closes
        /// without a choice.
        /// </summary>
        Task<PopupResult?> Show(UserMessageType userMessageType, params object[] parameters);

        /// <summary>
        /// Cancelling the token closes the popup before the user answers.
        /// </summary>
        Task<PopupResult?> Show(UserMessageType userMessageType, CancellationToken cancellationToken, params object[] parameters);

        /// <summary>
        /// A null location keeps the popup's default position.
        /// </summary>
        Task<PopupResult?> Show(UserMessageType userMessageType, WindowStartupLocation? windowStartupLocation, CancellationToken cancellationToken, params object[] parameters);

        /// <summary>
        /// Shows a message without handling a result.
        /// This method won't wait for a popup close.
        /// </summary>
        void ShowAndForget(UserMessageType userMessageType, params object[] parameters);

        /// <summary>
        /// Returns a popup constructed out messageKey and its arguments
        /// </summary>
        /// <param name="userMessageType"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        UserMessage GetMessage(UserMessageType userMessageType, params object[] parameters);

        /// <summary>
        /// Opens a new instance of UserMessage popup.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="windowStartupLocation"></param>
        /// <returns></returns>
        Task<PopupResult?> Show(UserMessage message, CancellationToken cancellationToken, WindowStartupLocation? windowStartupLocation = null);

        /// <summary>
        /// Opens a new instance of UserMessage popup. 
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        Task<PopupResult?> Show(UserMessage message);
    }
}
