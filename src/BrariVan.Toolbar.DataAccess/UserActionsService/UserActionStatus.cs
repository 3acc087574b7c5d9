/*
 * Outcome of handling user actions: success, partial failure or failure.
 */
namespace BrariVan.Toolbar.DataAccess.UserActionsService
{
    public enum UserActionStatus
    {
        Success,
        PartiallyFailed,
        Fail
    }
}
