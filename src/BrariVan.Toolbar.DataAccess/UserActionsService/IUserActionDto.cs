/*
 * One user action: an id, its type and a parameters string.
 */
namespace BrariVan.Toolbar.DataAccess.UserActionsService
{
    public interface IUserActionDto
    {
        long Id { get; }
        UserActionType UserActionType { get; }
        string Parameters { get; }
    }
}
