/*
 * Extends AppLocation with package details: version, custom parameters, executable name, metadata,
 * verification info, other versions, aliases and plugin metadata. The public constructor builds a
 * plain location. CreateCustomLocation clones the package under a new name and custom URL and
 * derives custom parameters from that URL. Both paths go through one private constructor, which
 * decides editability from whether a custom URL is given.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Applications.Contracts
{
    public class PackageLocation : AppLocation, IPackageLocation
    {
        public PackageLocation(
            string name,
            string url,
            string packageVersion,
            string customParameters,
            string executableName,
            string metadata,
            bool skipCommandLineParameters,
            IEnumerable<IPackageLocation> versions,
            PackageVerificationInfo packageVerificationInfo,
            IEnumerable<string> aliases,
            IEnumerable<AppPluginMetadata> pluginsMetadata = null):
            this(name, url, packageVerificationInfo, packageVersion, customParameters, executableName, metadata, skipCommandLineParameters, versions, aliases, pluginsMetadata, null)
        { }

        /// <summary>
        /// A non-null customLocationUrl makes the base location editable, which forces Order to -1.
        /// Without one, CustomLocationUrl falls back to url and Order is 0. No linked version is
        /// passed, so LinkedAppVersion stays null.
        /// </summary>
        private PackageLocation(
            string name,
            string url,
            PackageVerificationInfo packageVerificationInfo,
            string packageVersion,
            string customParameters,
            string executableName,
            string metadata,
            bool skipCommandLineParameters,
            IEnumerable<IPackageLocation> versions,
            IEnumerable<string> aliases,
            IEnumerable<AppPluginMetadata> pluginsMetadata,
            string customLocationUrl)
            : base(name, url, customLocationUrl ?? url, 0, customLocationUrl != null)
        {
            this.SkipCommandLineParameters = skipCommandLineParameters;
            this.PackageVerificationInfo = packageVerificationInfo;
            this.PackageVersion = packageVersion;

            this.CustomParameters = customParameters;
            this.ExecutableName = executableName;
            // Null inputs become empty arrays, so PluginsMetadata, Versions and Aliases are never
            // null, and Metadata falls back to an empty string.
            this.PluginsMetadata = pluginsMetadata?.ToArray() ?? new AppPluginMetadata[0];
            this.Metadata = metadata ?? string.Empty;
            this.Versions = versions?.ToArray() ?? new IPackageLocation[0];
            // Aliases are lower-cased with the invariant culture, so "Excel" is stored as "excel".
            this.Aliases = aliases?.Select(x => x.ToLowerInvariant()).ToArray() ?? new string[0];
        }

        public string PackageVersion { get; }

        public string CustomParameters { get; }

        public string ExecutableName { get; }

        public string Metadata { get; }

        public bool SkipCommandLineParameters { get; }

        public IPackageLocation[] Versions { get; }

        /// <summary>
        ///     Gets executable alias.
        ///     E.g. a "excel" alias for Excel executable packages.
        /// </summary>
        public string[] Aliases { get; }

        public AppPluginMetadata[] PluginsMetadata { get; }

        public PackageVerificationInfo PackageVerificationInfo { get; }

        public override string ToString()
        {
            return Name + ":" + PackageVersion;
        }
        
        public PackageLocation CreateCustomLocation(string customName, string customUrl)
        {
            // Precondition: customUrl must be non-null, since ExtractLaunchParameters calls
            // IndexOf on it.
            var customParameters = ExtractLaunchParameters(customUrl);

            // The copy keeps this location's Url and package data but uses customUrl as
            // CustomLocationUrl, so it is editable with Order -1.
            return new PackageLocation(
                customName,
                Url,
                this.PackageVerificationInfo,
                PackageVersion,
                customParameters,
                ExecutableName,
                Metadata,
                SkipCommandLineParameters,
                Versions,
                Aliases,
                PluginsMetadata,
                customUrl);
        }

        private static string ExtractLaunchParameters(string url)
        {
            // Everything after the first '&' becomes the parameters, with any further '&' turned
            // into spaces. For example, "app&-a&-b" gives "-a -b", and a URL without '&' gives
            // null.
            int separatorIndex = url.IndexOf('&');

            if (separatorIndex == -1)
            {
                return null;
            }

            return url.Substring(separatorIndex + 1).Replace('&', ' ');
        }
    }
}
