/*
 * Wraps an array of user actions.
 */
namespace BrariVan.Toolbar.DataAccess.UserActionsService
{
    public interface IUserActionsDto
    {
        IUserActionDto[] UserActions { get; }
    }
}
