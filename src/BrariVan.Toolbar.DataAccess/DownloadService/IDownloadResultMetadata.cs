/*
 * Details of a downloaded file: name, media type, and a nullable modified date and length.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.DownloadService
{
    public interface IDownloadResultMetadata
    {
        DateTimeOffset? LastModifiedDate { get; }
        long? Length { get; }
        string Name { get; }
        MediaType MimeType { get; }
    }
}
