/*
 * Three values for reporting the progress of a background relogin.
 */
namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    public enum BackgroundReloginState
    {
        Started,
        Completed,
        Cancelled
    }
}
