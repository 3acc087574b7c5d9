/*
 * Installation kinds: full is 0, which is the default, and patch is 1.
 */
namespace BrariVan.Toolbar.Foundation.Model.Update
{
    public enum InstallationType
    {
        FullInstallation = 0,
        PatchInstallation = 1
    }
}
