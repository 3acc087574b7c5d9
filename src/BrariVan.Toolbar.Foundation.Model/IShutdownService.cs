/*
 * Shuts down after confirmation, given a reason and a method. An async action to run before exit
 * and a callback taking a bool are both optional and default to null.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.Foundation.Model
{
    public interface IShutdownService
    {
        Task ShutdownWithConfirmationAsync(
            ShutdownReason reason,
            ShutdownMethod shutdownMethod,
            System.Func<Task> actionBeforeExit = null,
            System.Action<bool> shutdownConfirmedAction = null);
    }
}
