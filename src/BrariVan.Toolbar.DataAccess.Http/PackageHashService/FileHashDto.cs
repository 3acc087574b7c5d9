/*
 * Immutable pairing of a file's relative path with its content hash, set only through the
 * constructor and built from the checksums reply.
 */
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.DataAccess.Http.PackageHashService
{
    public class FileHashDto : IFileHashDto
    {
        public FileHashDto(string relativePath, ContentHash hash)
        {
            RelativePath = relativePath;
            Hash = hash;
        }

        public string RelativePath
        {
            get;
        }

        public ContentHash Hash
        {
            get;
        }
    }
}
