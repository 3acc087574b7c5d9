/*
 * A package location extends ILocationDto with a package version, executable, metadata, plugins,
 * verification info and aliases. Name and Url are redeclared with new. Versions nests further
 * IPackageLocation entries, so a location can list its own versions.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Applications.Contracts
{
    public interface IPackageLocation : ILocationDto
    {
        string PackageVersion { get; }
        string CustomParameters { get; }
        string ExecutableName { get; }
        string Metadata { get; }
        bool SkipCommandLineParameters { get; }
        IPackageLocation[] Versions { get; }
        string[] Aliases { get; }
        AppPluginMetadata[] PluginsMetadata { get; }
        PackageVerificationInfo PackageVerificationInfo { get; }

        new string Name { get; }

        new string Url {get;}

        string CustomLocationUrl { get; }

        bool IsEditable { get; }
        /// <summary>
        /// Gets the order.
        /// </summary>
        int Order { get; }

        string LinkedAppVersion { get; }
    }
}
