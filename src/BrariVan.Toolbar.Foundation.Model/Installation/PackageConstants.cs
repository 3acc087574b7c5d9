/*
 * File names used by installation: the patch extension and the manifest file name.
 */
namespace BrariVan.Toolbar.Foundation.Model.Installation
{
    public static class PackageConstants
    {
        public const string PathFileExtension = ".patch";

        public const string InstallationManifestFileName = "InstallationManifest.Toolbar.xml";
    }
}
