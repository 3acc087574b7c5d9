/*
 * Pairs a download source (a URI plus an optional expected length and content hash, wrapped in
 * FileDownloadSourceInfo) with the local path the file should end up at. ToString wraps the
 * source's own text in literal braces for logging.
 */
using System;
using BrariVan.Toolbar.DataAccess.DownloadService;

namespace BrariVan.Toolbar.Foundation.Model.Download
{
    public class FileDownloadInfo
    {
        public FileDownloadInfo(Uri sourceUri, string targetFilePath, long? length = null, ContentHash hash = null)
        {
            Source = new FileDownloadSourceInfo(sourceUri, length, hash);
            TargetFilePath = targetFilePath;
        }

        public FileDownloadSourceInfo Source { get; }

        public string TargetFilePath { get; }

        public override string ToString()
        {
            return $"{nameof(Source)}: {{{Source}}}, {nameof(TargetFilePath)}: {TargetFilePath}";
        }
    }
}
