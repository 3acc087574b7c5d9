/*
 * Lists per-file hashes that together describe one package.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IPackageHashDto
    {
        IFileHashDto[] FileHashs { get; }
    }
}
