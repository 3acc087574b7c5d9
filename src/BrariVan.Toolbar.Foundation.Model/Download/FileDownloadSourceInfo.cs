/*
 * Immutable description of where a file comes from: its URI and, when known, the expected length
 * and content hash passed to the download client as metadata. ToString lists all three, rendering
 * nulls as empty text.
 */
using System;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Foundation.Model.Download
{
    public sealed class FileDownloadSourceInfo
    {
        public FileDownloadSourceInfo(Uri uri, long? length = null, ContentHash hash = null)
        {
            Uri = uri;
            Length = length;
            Hash = hash;
        }

        public Uri Uri { get; }

        public long? Length { get; }

        public ContentHash Hash { get; }

        public override string ToString()
        {
            return $"{nameof(Uri)}: {Uri}, {nameof(Length)}: {Length}, {nameof(Hash)}: {Hash}";
        }
    }
}
