/*
 * A set-only callback for incoming user actions, plus a call that reports one status and message
 * for many action ids.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.UserActionsService
{
    public interface IUserActionsNotifier
    {
        Func<IUserActionsDto, Task> OnUserActions { set; }

        Task UpdateUserActionsStatus(long[] actionIds, UserActionStatus status, string message);
    }
}
