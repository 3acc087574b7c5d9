/*
 * A disposable download response that adds a not-modified flag, a content range and cancellable
 * stream reading to the download result metadata.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.DownloadService;

namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    internal interface IDownloadResponse : IDownloadResultMetadata, IDisposable
    {
        bool IsNotModified { get; }

        Task<Stream> ReadAsStreamAsync(CancellationToken cancellationToken = default(CancellationToken));
        IDownloadContentRange Range { get; }
    }
}
