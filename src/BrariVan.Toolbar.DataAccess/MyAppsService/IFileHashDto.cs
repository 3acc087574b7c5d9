/*
 * Pairs a file's relative path with its content hash.
 */
using BrariVan.Toolbar.DataAccess.DownloadService;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IFileHashDto
    {
        string RelativePath { get; }
        ContentHash Hash { get; }
    }
}
