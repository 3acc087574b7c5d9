using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services.Chat
{
    /// <summary>
    /// Starts and shows the chat client.
    /// </summary>
    public interface IChatProcessManager
    {
        /// <summary>
        /// Must start the chat process if enabled and prepare the ITDesk chat client.
        /// </summary>
        /// <returns></returns>
        Task InitializeChatClient();

        /// <summary>
        /// Opens ITDesk chat window.
        /// If the chat process is stopped, it will be started.
        /// </summary>
        /// <returns></returns>
        Task ShowChat();
    }
}
