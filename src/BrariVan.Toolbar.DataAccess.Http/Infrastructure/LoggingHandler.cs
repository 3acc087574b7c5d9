/*
 * Logs each outgoing HTTP request and its response as a delegating handler in the HttpClient
 * pipeline. SendAsync gives the request a shared numeric id, writes a one-line header summary to
 * Log and a header-plus-body record to ServerDataLog, times the downstream call, then logs the
 * response or the failure in the same way. Bodies are pretty-printed only for listed text media
 * types, masked for login-style URIs and truncated. Cookie and Set-Cookie values are always
 * replaced with "<hidden>". HEAD requests to the latency resource bypass all logging.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Infrastructure;

namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    internal class LoggingHandler : DelegatingHandler, ILoggingHandler
    {
        /// <summary>
        /// Log receives short one-line summaries, while ServerDataLog receives the same headers
        /// together with the formatted bodies and the failure records.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<LoggingHandler>();
        private static readonly ILog ServerDataLog = LogManager.GetLogger("ServerData");
        public LoggingHandler(HttpMessageHandler innerHandler, ICookieCache cookieCache)
            : base(innerHandler)
        {
            // The cookie cache is required because every logged request header reads cookie names
            // from it.
            Argument.RequireNotNull(cookieCache, "cookieCache");

            _cookieCache = cookieCache;
        }

        /// <summary>
        /// Exposes the protected SendAsync through ILoggingHandler so the handler can also be
        /// called directly, not only by an outer handler.
        /// </summary>
        public Task<HttpResponseMessage> Send(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return SendAsync(request, cancellationToken);
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Excluded requests get no id, timing or log lines; they pass straight to the inner
            // handler.
            if (ExcludeLogging(request))
            {
                return await base.SendAsync(request, cancellationToken)
                             .ConfigureAwait(false);
            }

            // The id is stored on the request, so other handlers that call GetOrSetupId log the
            // same number for this request.
            long id = request.GetOrSetupId();
            string formattedFullRequestHeader = String.Format("--> Request[{0}]: {1}", id, FormatRequestHeader(request));
            Log.Info(formattedFullRequestHeader);

            // The request body is logged before sending; FormatContent buffers it first, so it can
            // still be sent afterwards.
            await TryLogWithContent(request, formattedFullRequestHeader, request.Content);
            
            // The stopwatch starts after request logging, so the elapsed milliseconds cover only
            // the inner handlers and the network.
            Stopwatch sw = Stopwatch.StartNew();
            HttpResponseMessage response;
            try
            {
                response = await base.SendAsync(request, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                var httpRequestException = e as HttpRequestException;
                // A handshake deliberately stopped for a connectivity check is logged at Info as
                // ExpectedResponse, using the nested exception's message; every other failure is
                // logged at Warn.
                if (httpRequestException != null && httpRequestException.IsExpectedOnConnectivityCheck())
                {
                    string formattedExceptionResponseMessage = String.Format("<-- ExpectedResponse[{0}] ({1}ms): Method: {2}, RequestUri: '{3}', Exception Type:{4}, Exception Message:{5}",
                        id, sw.ElapsedMilliseconds, request.Method, request.RequestUri, e.GetType().Name, httpRequestException.EndMessage());

                    Log.Info(formattedExceptionResponseMessage);
                    ServerDataLog.Info(formattedExceptionResponseMessage);
                }
                else
                {
                    string formattedExceptionResponseMessage = String.Format("<-- ExceptionResponse[{0}] ({1}ms): Method: {2}, RequestUri: '{3}', Exception Type:{4}, Exception Message:{5}",
                        id, sw.ElapsedMilliseconds, request.Method, request.RequestUri, e.GetType().Name, e.Message);

                    Log.Warn(formattedExceptionResponseMessage);
                    ServerDataLog.Warn(formattedExceptionResponseMessage);
                }
                
                // Rethrows the original exception after logging, so outer handlers and callers see
                // the same failure.
                throw;
            }

            // Any status other than 2xx or 304 gets an "Invalid" prefix, e.g. a 404 gives "<--
            // InvalidResponse[7] (120ms): ..." and a 304 gives "<-- Response[7] (120ms): ...".
            string formattedResponseHeader = String.Format("<-- {0}Response[{1}] ({2}ms): {3}",
                                                IsSuccessfullResponse(response) ? "" : "Invalid",
            id, sw.ElapsedMilliseconds, FormatResponseHeader(response));
            Log.Info(formattedResponseHeader);
            
            // The request is passed along with the response body, so the URI-based masking rules
            // also hide response bodies of login calls.
            await TryLogWithContent(request, formattedResponseHeader, response.Content);

            return response;
        }

        /// <summary>
        /// Any exception thrown while formatting the body is caught and logged with the header, so
        /// logging never fails the request. A null body logs the header alone, and masked URIs log
        /// "&lt;hidden&gt;" instead of the body.
        /// </summary>
        private static async Task TryLogWithContent(HttpRequestMessage request, string formattedHeader, HttpContent content)
        {
            try
            {
                string formattedContent = content != null
                    ? (ExcludeLoggingContent(request) ? HiddenContent : await FormatContent(content))
                    : null;


                // The newline separator is added only when there is body text to follow the
                // header.
                string formattedContentWithDelimeter = formattedContent == null ? "" : "\n";

                ServerDataLog.Info(formattedHeader + formattedContentWithDelimeter + formattedContent.TruncateLongString(TruncateContentAfter));
            }
            catch (Exception e)
            {
                ServerDataLog.ErrorFormat("{0}\nException during formatting content.", e, formattedHeader);
            }
        }

        private static bool IsSuccessfullResponse(HttpResponseMessage response)
        {
            // Treats 304 Not Modified as a normal outcome alongside the 2xx codes.
            return response.StatusCode == HttpStatusCode.NotModified || response.IsSuccessStatusCode;
        }

        private static bool ExcludeLogging(HttpRequestMessage request)
        {
            // Matches by path suffix and HEAD method together; a GET to the same path is still
            // logged.
            if (request.RequestUri.AbsolutePath.EndsWith(MeasureLatencyService.MeasureLatencyServiceClient.ResourceName.ToString()) && request.Method == HttpMethod.Head)
            {
                return true;
            }
            
            return false;
        }

        private string FormatRequestHeader(HttpRequestMessage request)
        {
            return string.Format("Method: {0}, RequestUri: '{1}', Version: {2}, Headers:{{{3}}}, Cookies: {{{4}}}",
                request.Method,
                FormatUri(request.RequestUri.ToString()),
                request.Version,
                FormatHeader(request.Headers, request.Content?.Headers),
                FormatCookieHeader(request));
        }

        private string FormatCookieHeader(HttpRequestMessage request)
        {
            // Only cookie names come from the cache for this URI; values are masked, e.g.
            // "sid=<hidden>; lang=<hidden>".
            var cookieCollection = _cookieCache.GetCookies(request.RequestUri);
            return String.Join("; ", cookieCollection.OfType<Cookie>().Select(cookie => cookie.Name + "=" + HiddenContent));
        }

        private static async Task<string> FormatContent(HttpContent content)
        {
            // When the media type is missing or not listed, the body is not read; only a summary
            // is returned, e.g. "ContentType:image/png MediaType:image/png ContentLength:2048".
            if (content.Headers.ContentType == null || content.Headers.ContentType.MediaType == null || !ContentTypesToLog.Contains(content.Headers.ContentType.MediaType))
            {
                string contentType = "NotSpecified";
                string mediaType = "NotSpecified";

                if (content.Headers.ContentType != null)
                {
                    contentType = content.Headers.ContentType.ToString();
                    if (content.Headers.ContentType.MediaType != null)
                        mediaType = content.Headers.ContentType.MediaType;
                }

                return String.Format("ContentType:{0} MediaType:{1} ContentLength:{2}", contentType, mediaType, content.Headers.ContentLength);
            }

            // Buffering lets the body be read here and still be read again later by whoever
            // receives the content.
            await content.LoadIntoBufferAsync();
            string s = await content.ReadAsStringAsync();

            // An empty body returns null, so only the header line is logged.
            if (string.IsNullOrEmpty(s))
                return null;

            try
            {
                // JSON and XML variants are re-indented, while form data is kept as sent.
                switch (content.Headers.ContentType.MediaType)
                {
                    case "application/json":
                    case "application/json-diff":
                    case "text/x-json":
                        s = StringFormattingHelper.FormatJson(s);
                        break;

                    case "application/xml":
                    case "application/x-java-jnlp-file":
                    case "text/xml":
                        s = StringFormattingHelper.FormatXml(s);
                        break;

                    case "application/x-www-form-urlencoded":
                        break;
                }
            }
            catch (Exception e)
            {
                // If pretty-printing fails, the raw string is still returned and logged.
                ServerDataLog.WarnFormat("Exception during formatting", e);
            }

            return s;
        }

        private static bool ExcludeLoggingContent(HttpRequestMessage request)
        {
            // Matches are case-insensitive substrings anywhere in the full URI, including the
            // query string.
            string uri = request.RequestUri.ToString();

            return
                uri.IndexOf("tbws/api/login", StringComparison.InvariantCultureIgnoreCase) != -1
                || uri.IndexOf("tbws/api/cidp-login", StringComparison.InvariantCultureIgnoreCase) != -1
                || uri.IndexOf("websso-saml/service", StringComparison.InvariantCultureIgnoreCase) != -1
                || uri.IndexOf("tbws/api/full-login/cookie", StringComparison.InvariantCultureIgnoreCase) != -1
                || uri.IndexOf("appmarket/auth_res/getCTSession", StringComparison.InvariantCultureIgnoreCase) != -1
                ;
        }


        private static string FormatResponseHeader(HttpResponseMessage response)
        {
            // Method and URI come from the response's RequestMessage and are left empty when it is
            // null.
            HttpRequestMessage request = response.RequestMessage;
            return String.Format("StatusCode: {0}, Method: {1}, RequestUri: '{2}', ReasonPhrase: '{3}', Version: {4}, Headers:{{{5}}}, Content: {6}",
                response.StatusCode,
                request == null ? String.Empty : request.Method.ToString(),
                request == null ? String.Empty : request.RequestUri.ToString(),
                response.ReasonPhrase, 
                response.Version,
                FormatHeader(response.Headers, response.Content?.Headers),
                response.Content);
        }

        private static string FormatUri(string uri)
        {
            // Newlines are flattened to spaces before truncating to 255 characters, so a URI
            // always stays on one log line.
            uri = uri.Replace(Environment.NewLine, " ").TruncateLongString(255);

            return uri;
        }

        /// <summary>
        /// Writes every value of every header as "Name: value, ", with cookie header values written
        /// as "&lt;hidden&gt;"; null groups, such as missing content headers, are skipped.
        /// </summary>
        private static string FormatHeader(params HttpHeaders[] headerGroups)
        {
            var headerText = new System.Text.StringBuilder();
            foreach (HttpHeaders headers in headerGroups)
            {
                if (headers == null)
                    continue;

                foreach (KeyValuePair<string, IEnumerable<string>> kvp in headers)
                {
                    string headerName = kvp.Key;

                    foreach (string value in kvp.Value)
                    {
                        headerText.Append(headerName);
                        headerText.Append(": ");
                        headerText.Append(headerName.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase)
                            || headerName.Equals("Cookie", StringComparison.OrdinalIgnoreCase)
                            ? HiddenContent
                            : value);
                        // Every value ends with ", ", including the last one, e.g. "Accept:
                        // text/xml, Host: x, ".
                        headerText.Append(", ");
                    }
                }
            }

            return headerText.ToString();
        }

        

        /// <summary>
        /// Limit applied to the formatted body text before it is written to ServerDataLog.
        /// </summary>
        private const int TruncateContentAfter = 1024;
        private const string HiddenContent = "<hidden>";
        private const bool FormatContentString = true;

        /// <summary>
        /// Lookup uses the exact MediaType, without parameters, so "application/json;
        /// charset=utf-8" still matches. Any type not listed here is summarised rather than read.
        /// </summary>
        private static readonly HashSet<string> ContentTypesToLog = new HashSet<string>()
        {
            "application/xml", 
            "text/xml", 
            "application/json", 
            "application/json-diff",
            "text/x-json",
            "application/x-java-jnlp-file",
            "application/x-www-form-urlencoded"
            };

        /// <summary>
        /// Source of the cookie names shown in request log lines.
        /// </summary>
        private readonly ICookieCache _cookieCache;
    }
}
