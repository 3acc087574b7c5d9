/*
 * Optional facts about content to download: an if-modified-since date, an expected length in bytes
 * and an expected hash, each null when not given.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.DownloadService
{
    public class DownloadContentMetadata
    {
        public DownloadContentMetadata(
            DateTimeOffset? ifModifiedSinceDate = null,
            long? contentSizeInBytes = null,
            ContentHash contentHash = null)
        {
            IfModifiedSinceDate = ifModifiedSinceDate;
            Length = contentSizeInBytes;
            Hash = contentHash;
        }

        public DateTimeOffset? IfModifiedSinceDate { get; private set; }

        public long? Length { get; private set; }

        public ContentHash Hash { get; private set; }

        public override string ToString()
        {
            // Hash is printed through ContentHash.ToString, and any null value becomes empty text.
            return $"[IfModifiedSinceDate: {IfModifiedSinceDate}, Length: {Length}, Hash: {Hash}]";
        }
    }
}
