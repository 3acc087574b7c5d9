/*
 * An asynchronous hook for pending actions, returning only a Task.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Http.UserActionsService
{
    public interface IPendingActionsListener
    {
        Task HasPendingActions();
    }
}
