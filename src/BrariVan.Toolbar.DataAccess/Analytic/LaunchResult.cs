/*
 * Outcome of an app launch: launched, failed or cancelled.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic
{
    public enum LaunchResult
    {
        Launched, 
        Failed, 
        Cancelled
    }
}
