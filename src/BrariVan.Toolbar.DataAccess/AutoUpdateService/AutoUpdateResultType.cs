/*
 * Outcome of an update check. Values are set explicitly, and zero means success.
 */
namespace BrariVan.Toolbar.DataAccess.AutoUpdateService
{
    public enum AutoUpdateResultType
    {
        Success = 0,
        Timeout = 1,
        ProxyError = 2,
        OtherError = 3
    }
}
