using System;
using System.IO;
using System.Linq;
using System.Text;
using Common.Logging;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers
{
    internal sealed class WebView2LogSchemeRegistrar
    {
        /// <summary>
        /// The wildcard also matches hosts such as log.localhost.example, so IsOwnRequest checks
        /// the exact host afterwards.
        /// </summary>
        private const string UrlFilter = "https://log.localhost*";
        /// <summary>
        /// Open CORS headers let any page origin post here. Content-Length 0 matches the empty
        /// response bodies, and preflights are cached for 86400 seconds, one day.
        /// </summary>
        private const string CorsHeaders =
            "Access-Control-Allow-Origin: *\r\n" +
            "Access-Control-Allow-Methods: GET, POST, PUT, OPTIONS\r\n" +
            "Access-Control-Allow-Headers: *\r\n" +
            "Access-Control-Max-Age: 86400\r\n" +
            "Content-Length: 0\r\n";

        private static readonly ILog Log = LogManager.GetLogger<WebView2LogSchemeRegistrar>();
        /// <summary>
        /// A UTC epoch, so entry times print as UTC.
        /// </summary>
        private static readonly DateTime UnixTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly int? _browserId;
        private readonly IWebView2ConsoleLogger _consoleLogger;

        public WebView2LogSchemeRegistrar(int? browserId, IWebView2ConsoleLogger consoleLogger)
        {
            _browserId = browserId;
            _consoleLogger = consoleLogger;
        }

        public void Register(CoreWebView2 core)
        {
            if (core == null)
            {
                return;
            }

            core.AddWebResourceRequestedFilter(UrlFilter, CoreWebView2WebResourceContext.All);
            core.WebResourceRequested += OnWebResourceRequested;
            Log.Info("WebView2 log scheme filter registered.");
        }

        public void Unregister(CoreWebView2 core)
        {
            if (core == null)
            {
                return;
            }

            try
            {
                core.WebResourceRequested -= OnWebResourceRequested;
                core.RemoveWebResourceRequestedFilter(UrlFilter, CoreWebView2WebResourceContext.All);
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to unregister WebView2 log scheme filter", ex);
            }
        }

        private void OnWebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            if (!(sender is CoreWebView2 core))
            {
                return;
            }

            // Requests matched by other filters on the same core also reach this handler and get
            // no response here.
            if (!IsOwnRequest(e.Request?.Uri))
            {
                return;
            }

            try
            {
                // A missing method counts as GET.
                if (string.Equals(e.Request?.Method ?? "GET", "OPTIONS", StringComparison.OrdinalIgnoreCase))
                {
                    e.Response = core.Environment.CreateWebResourceResponse(null, 204, "No Content", CorsHeaders);
                    return;
                }

                var logDataString = ReadContent(e.Request);
                var source = GetSource(e.Request, core);

                // The response is set before parsing, so malformed JSON still gets 200 and only
                // logs a warning.
                e.Response = core.Environment.CreateWebResourceResponse(null, 200, "OK", CorsHeaders);

                if (string.IsNullOrEmpty(logDataString))
                {
                    return;
                }

                WriteLogData(logDataString, source);
            }
            catch (Exception ex)
            {
                Log.Warn("Failed handling log.localhost request", ex);
            }
        }

        private static bool IsOwnRequest(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return false;
            }

            return Uri.TryCreate(uri, UriKind.Absolute, out var parsed)
                && string.Equals(parsed.Host, "log.localhost", StringComparison.OrdinalIgnoreCase);
        }

        private void WriteLogData(string logDataString, string source)
        {
            var logData = JsonConvert.DeserializeObject<LogData[]>(logDataString);

            // The JSON literal null deserializes to null.
            if (logData == null)
            {
                return;
            }

            // OrderBy is stable, so entries with equal times keep their posted order; Time 1500
            // prints as [1970-01-01 00:00:01.500].
            foreach (var data in logData.OrderBy(data => data.Time))
            {
                var strTime = (UnixTime.AddMilliseconds(data.Time)).ToString("yyyy-MM-dd HH:mm:ss.fff");
                var message = $"[{strTime}] {data.Message}";

                // Without a browser id, entries are logged by source only; with one, the id,
                // source and -1 are passed as well.
                if (!_browserId.HasValue)
                {
                    _consoleLogger.Log(source, message, data.Level);
                }
                else
                {
                    _consoleLogger.Log(_browserId.Value, message, source, -1, data.Level);
                }
            }
        }

        private static string ReadContent(CoreWebView2WebResourceRequest request)
        {
            var stream = request?.Content;

            if (stream == null)
            {
                return null;
            }

            if (stream.CanSeek)
            {
                // Rewinds in case the stream was already read.
                stream.Seek(0, SeekOrigin.Begin);
            }

            // leaveOpen true leaves the request's stream undisposed, and a byte order mark
            // overrides UTF-8.
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                return reader.ReadToEnd();
            }
        }

        private static string GetSource(CoreWebView2WebResourceRequest request, CoreWebView2 core)
        {
            if (request != null && request.Headers.Contains("Referer"))
            {
                var referer = request.Headers.GetHeader("Referer");
                if (!string.IsNullOrEmpty(referer))
                {
                    return referer;
                }
            }

            // Falls back to the page's current URL when no Referer is given.
            return core.Source;
        }
    }
}
