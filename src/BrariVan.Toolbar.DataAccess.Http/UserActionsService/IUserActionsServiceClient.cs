/*
 * Fetches a user's actions as a DTO and updates one action's status by id, with an optional
 * comment.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.UserActionsService;

namespace BrariVan.Toolbar.DataAccess.Http.UserActionsService
{
    internal interface IUserActionsServiceClient
    {
        Task<IUserActionsDto> GetUserActions();
        Task UpdateUserActionStatus(long actionId, UserActionStatus actionStatus, string comment = null);
    }
}
