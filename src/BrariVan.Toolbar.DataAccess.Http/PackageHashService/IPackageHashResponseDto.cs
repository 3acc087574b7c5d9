/*
 * A package hash response: an array of per-file hash entries.
 */
namespace BrariVan.Toolbar.DataAccess.Http.PackageHashService
{
    internal interface IPackageHashResponseDto
    {
        IFileHashResponseDto[] FileHashs { get; }
    }
}
