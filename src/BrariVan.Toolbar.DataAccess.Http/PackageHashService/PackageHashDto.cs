/*
 * Holds the file hashes of one package, built either from a sequence that is copied into a new
 * array or from an existing array kept as given.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.DataAccess.MyAppsService;

namespace BrariVan.Toolbar.DataAccess.Http.PackageHashService
{
    internal class PackageHashDto : IPackageHashDto
    {
        public PackageHashDto(IEnumerable<FileHashDto> filesHash)
        {
            FileHashsImpl = filesHash.ToArray();
        }

        public PackageHashDto(FileHashDto[] fileHashsImpl)
        {
            FileHashsImpl = fileHashsImpl;
        }
        public FileHashDto[] FileHashsImpl { get; }
        /// <summary>
        /// A null array, possible only through the array constructor, reads as empty.
        /// </summary>
        public IFileHashDto[] FileHashs => (FileHashsImpl ?? new FileHashDto[] { }).Cast<IFileHashDto>().ToArray();
    }
}
