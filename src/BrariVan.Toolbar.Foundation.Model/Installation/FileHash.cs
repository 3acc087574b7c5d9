using System.Xml.Schema;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Foundation.Model.Installation
{
    /// <summary>
    /// Hash of a file.
    /// </summary>
    internal class FileHash
    {
        /// <summary>
        /// The path is stored as given, and the hash is kept as the string form used for
        /// comparison.
        /// </summary>
        public FileHash(string fileRelativePath, string hash)
        {
            FileRelativePath = fileRelativePath;
            Hash = hash;
        }

        /// <summary>
        /// Relative path of a file.
        /// </summary>
        public string FileRelativePath { get; set; }

        /// <summary>
        /// Hash value.
        /// </summary>
        public string Hash { get; set; }
    }
}
