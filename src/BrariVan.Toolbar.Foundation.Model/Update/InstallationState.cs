/*
 * Two installation phases with fixed values: downloading is 0 and installing is 1.
 */
namespace BrariVan.Toolbar.Foundation.Model.Update
{
    public enum InstallationState
    {
        Downloading = 0,
        Installing = 1
    }
}
