/*
 * Installation outcomes; Unknown is 0, so it is the default of an unset value.
 */
namespace BrariVan.Toolbar.Foundation.Model.Update
{
    public enum InstallationStatus
    {
        Unknown = 0,
        Success = 1,
        DownloadPackageFailed = 2,
        LocalInstallationFailed = 3
    }
}
