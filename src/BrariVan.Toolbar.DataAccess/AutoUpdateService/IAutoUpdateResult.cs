/*
 * Pairs the update details with the outcome type of the check.
 */
namespace BrariVan.Toolbar.DataAccess.AutoUpdateService
{
    public interface IAutoUpdateResult
    {
        IToolbarAutoUpdateDetailsDto AutoUpdateDetails { get; }
        AutoUpdateResultType ResultType { get; }
    }
}
