/*
 * Turns an HTTP GET response into a download response. The status code is checked first, then the
 * size and byte range come from Content-Range for 206 responses and from Content-Length otherwise,
 * and the media type, last-modified date, file name and not-modified flag are copied from the
 * headers. The returned object keeps the HTTP response for later stream reads. When it is
 * disposed, it hands release to the caller's callback instead of disposing the response itself.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.DownloadService
{
    internal class DownloadContentFactory : IDownloadContentFactory
    {
        /// <summary>
        /// Used only when a Content-Type header with a media type is present; otherwise the type is
        /// Unknown without calling it.
        /// </summary>
        private readonly IConverter<string, MediaType> _mediaTypeConverter;

        public DownloadContentFactory(IConverter<string, MediaType> mediaTypeConverter)
        {
            Argument.RequireNotNull(mediaTypeConverter, "mediaTypeConverter");

            _mediaTypeConverter = mediaTypeConverter;
        }

        /// <summary>
        /// Maps an HTTP response to a download response whose disposal runs onDisposedAction
        /// exactly once.
        /// </summary>
        public IDownloadResponse Create(IGetResponse source, Action onDisposedAction)
        {
            Argument.RequireNotNull(source, "source");
            Argument.RequireNotNull(onDisposedAction, "onDisposedAction");

            // 304 is not a success code, so it is exempted here; any other non-2xx response
            // throws.
            if (source.StatusCode != HttpStatusCode.NotModified)
            {
                source.EnsureSuccessStatusCode();
            }

            // Properties are assigned after construction, and the object is returned only once
            // every header check below has passed.
            var downloadResponse = new DownloadResponse(source, onDisposedAction);
            if (source.StatusCode == HttpStatusCode.PartialContent)
            {
                var contentRangeHeaderValue = source.ContentHeaders.ContentRange;
                // A 206 response with no Content-Range cannot be mapped to a range, so it fails as
                // an HTTP error.
                if (contentRangeHeaderValue == null)
                {
                    throw new HttpRequestException(string.Format("Response status '{0} {1}' is received, but 'Content-Range' header is absent.", (int)HttpStatusCode.PartialContent, HttpStatusCode.PartialContent));
                }

                if ((contentRangeHeaderValue.Length == null) || (contentRangeHeaderValue.From == null) || (contentRangeHeaderValue.To == null))
                {
                    throw new NotSupportedException(string.Format("Unexpected content-range header format: {0}. Expected format: 'Content-Range: bytes <from>-<to>/<total>' (e.g. 'Content-Range: bytes 30-75/150').", contentRangeHeaderValue));
                }

                // For partial content Length is the whole resource size, not the bytes in this
                // response; e.g. bytes 30-75/150 gives Length 150 and Range.Length 46.
                downloadResponse.Length = contentRangeHeaderValue.Length.Value;
                // From and To are kept as inclusive byte offsets, exactly as the header gives
                // them.
                downloadResponse.Range = new DownloadContentRange { From = contentRangeHeaderValue.From.Value, To = contentRangeHeaderValue.To.Value };
            }
            else
            {
                // May be null when the server sends no Content-Length.
                downloadResponse.Length = source.ContentHeaders.ContentLength;
            }

            downloadResponse.MimeType = (source.ContentHeaders.ContentType != null) && (source.ContentHeaders.ContentType.MediaType != null)
                                        ? _mediaTypeConverter.Convert(source.ContentHeaders.ContentType.MediaType)
                                        : MediaType.Unknown;

            downloadResponse.LastModifiedDate = source.ContentHeaders.LastModified;
            // Null when there is no Content-Disposition header.
            downloadResponse.Name = source.ContentHeaders.ContentDisposition != null
                                    ? source.ContentHeaders.ContentDisposition.FileName
                                    : null;

            // Also treated as not modified when a 2xx response reports a Last-Modified strictly
            // earlier than the If-Modified-Since that was sent; an equal timestamp counts as
            // modified.
            downloadResponse.IsNotModified = (source.StatusCode == HttpStatusCode.NotModified)
                                             || ((source.ContentHeaders.LastModified != null) && (source.RequestHeaders.IfModifiedSince != null) && (source.ContentHeaders.LastModified.Value < source.RequestHeaders.IfModifiedSince.Value));

            return downloadResponse;
        }

        private class DownloadResponse : IDownloadResponse
        {
            private static readonly ILog Log = LogManager.GetLogger<DownloadResponse>();
            /// <summary>
            /// Headers are read eagerly in Create, but the body is read only through this reference
            /// when the stream is requested.
            /// </summary>
            private readonly IGetResponse _httpContent;
            private readonly Action _onDisposedAction;

            /// <summary>
            /// Guards the callback in Dispose; it is never reset.
            /// </summary>
            private bool _disposed;

            public DownloadResponse(IGetResponse httpContent, Action onDisposedAction)
            {
                Argument.RequireNotNull(onDisposedAction, "onDisposedAction");
                Argument.RequireNotNull(httpContent, "httpContent");

                _httpContent = httpContent;
                _onDisposedAction = onDisposedAction;
            }

            public DateTimeOffset? LastModifiedDate { get; set; }

            public long? Length { get; set; }

            public bool IsNotModified { get; set; }

            public MediaType MimeType { get; set; }

            public string Name { get; set; }

            public Task<System.IO.Stream> ReadAsStreamAsync(CancellationToken cancellationToken)
            {
                // ReadContentAsStreamAsync takes no token, so cancellation is applied only to the
                // wait through WithWaitCancellation.
                return _httpContent.ReadContentAsStreamAsync().WithWaitCancellation(cancellationToken);
            }

            public IDownloadContentRange Range { get; set; }

            /// <summary>
            /// Idempotent: the disposal action, which also releases the concurrency slot, must not
            /// run twice.
            /// </summary>
            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }

                // Logged before the flag is set, using ToString, so the entry shows the mapped
                // header values.
                Log.TraceFormat("Disposing download response: {0}.", this);

                // The flag is set before the callback runs, so a second Dispose returns early even
                // if the callback threw.
                _disposed = true;
                _onDisposedAction();
            }

            public override string ToString()
            {
                // Length is not part of this text; Range prints through
                // DownloadContentRange.ToString.
                return string.Format("[IsNotModified: {0}, MimeType: {1}, Name: {2}, LastModifiedDate: {3}, Range: {4}]", IsNotModified, MimeType, Name, LastModifiedDate, Range);
            }
        }

        private class DownloadContentRange : IDownloadContentRange
        {
            public long From { get; set; }

            public long To { get; set; }

            /// <summary>
            /// Byte ranges are inclusive at both ends, hence the +1: From 30, To 75 gives 46.
            /// </summary>
            public long Length => (To - From) + 1;

            public override string ToString()
            {
                // Prints both inclusive bounds, e.g. [30, 75] for a 46-byte range.
                return string.Format("[{0}, {1}]", From, To);
            }
        }
    }
}
