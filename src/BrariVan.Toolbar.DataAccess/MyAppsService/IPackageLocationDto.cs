/*
 * Describes where and how to fetch one package: its URL, hash and hash algorithm, size in bytes,
 * version and launch details.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IPackageLocationDto
    {
        string Name { get; }
        string Url { get; }
        string HashAlgorithm { get; }
        string Hash { get; }
        long PackageSizeBytes { get; }
        string Version { get; }
        string CustomParameters { get; }
        string ExecutableName { get; }
        string Metadata { get; }
        /// <summary>
        /// Recursive, so each entry may hold nested package locations of the same type.
        /// </summary>
        IPackageLocationDto[] Versions { get; }
        IPackageAliasDto[] Aliases { get; }
        IPluginMetadataDto[] PluginsMetadata { get; }
        /// <summary>
        /// The only member with a setter.
        /// </summary>
        bool SkipCommandLineParameters { get; set; }
    }
}
