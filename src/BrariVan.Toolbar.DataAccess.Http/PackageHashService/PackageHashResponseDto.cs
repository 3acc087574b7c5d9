/*
 * Holds the files list of a checksums JSON reply and exposes it through the IFileHashResponseDto
 * interface.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.PackageHashService
{
    internal class PackageHashResponseDto : IPackageHashResponseDto
    {
        public PackageHashResponseDto()
        {
            // Starts empty so an absent files key leaves an empty list.
            FileHashsImpl = new FileHashResponseDto[] { };
        }

        [JsonProperty(PropertyName = "files")]
        internal IList<FileHashResponseDto> FileHashsImpl { get; set; }
        /// <summary>
        /// An explicit JSON null also reads as empty; each read builds a new array.
        /// </summary>
        public IFileHashResponseDto[] FileHashs => (FileHashsImpl ?? new FileHashResponseDto[] { }).Cast<IFileHashResponseDto>().ToArray();
    }
}
