/*
 * Immutable value naming a package by app key, location name and version, used to find, verify and
 * report packages; ToString formats all three for logs.
 */
namespace BrariVan.Toolbar.Foundation.Model.Packages
{
    public class PackageIdentifier
    {
        public PackageIdentifier(string appKey, string location, string version)
        {
            AppKey = appKey;
            LocationName = location;
            Version = version;
        }

        public string AppKey { get; }
        public string LocationName { get; }
        public string Version { get; }

        public override string ToString() => $"AppKey: {AppKey}, LocationName: {LocationName}, Version: {Version}";
    }
}
