/*
 * Shows a message with a separate window title, message title and body.
 */
using BrariVan.Shell.Contracts;

namespace BrariVan.Toolbar.Applications.Contracts
{
    public interface IMessageBoxBridge
    {
        void ShowMessage(string windowTitle, string messageTitle, string message);
    }
}
