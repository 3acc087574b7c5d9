/*
 * One file's hash entry: relative path, hash text and algorithm name.
 */
namespace BrariVan.Toolbar.DataAccess.Http.PackageHashService
{
    internal interface IFileHashResponseDto
    {
        string RelativePath { get; }

        string Hash { get; }

        string HashAlgorithm { get; }
    }
}
