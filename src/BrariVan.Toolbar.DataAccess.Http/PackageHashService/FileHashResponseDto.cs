/*
 * One file entry in the checksums JSON reply: its path, hash and algorithm name, kept as raw
 * strings until mapped to a ContentHash.
 */
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.PackageHashService
{
    internal class FileHashResponseDto : IFileHashResponseDto
    {
        [JsonProperty(PropertyName = "path")]
        public string RelativePath { get; set; }
        [JsonProperty(PropertyName = "hash")]
        public string Hash { get; set; }
        [JsonProperty(PropertyName = "hashAlgorithm")]
        public string HashAlgorithm { get; set; }
    }
}
