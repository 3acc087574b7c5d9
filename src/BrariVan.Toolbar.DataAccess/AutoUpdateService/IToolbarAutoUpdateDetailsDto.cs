/*
 * Describes a toolbar update package: name, location, download URL, hash and hash algorithm, size,
 * version, executable name, custom parameters and component manifest.
 */
using BrariVan.Toolbar.Foundation.AutoUpdateService;

namespace BrariVan.Toolbar.DataAccess.AutoUpdateService
{
    public interface IToolbarAutoUpdateDetailsDto
    {
        string Name { get; }

        string Location { get; }

        string Url { get; }

        string HashAlgorithm { get; }

        string Hash { get; }

        long PackageSizeBytes { get; }

        string Version { get; }

        string CustomParameters { get; }

        string ExecutableName { get; }

        IToolbarComponentManifestDto Manifest { get; }
    }
}
