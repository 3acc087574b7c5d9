/*
 * Intercepts WebView2 requests addressed to the find.localhost host, answers them with an empty,
 * CORS-permissive response, and turns their query string into a text search run in the page with
 * window.find. Register stores the CoreWebView2 and hooks the filter and event; every later script
 * call goes through that stored core, so nothing runs until Register has been called and after
 * Unregister has cleared it. The request handler parses the URL into a WebView2FindRequest and
 * passes it to HandleFindRequest. LastText keeps the most recent search text, which becomes empty
 * after a stop request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

using Microsoft.Web.WebView2.Core;

using Common.Logging;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Find
{
    /// <summary>
    /// Handles requests to https://find.localhost and runs the requested search in the page.
    /// </summary>
    internal sealed class WebView2FindSchemeRegistrar
    {
        private static readonly ILog Log = LogManager.GetLogger<WebView2FindSchemeRegistrar>();

        /// <summary>
        /// The trailing wildcard also matches hosts such as find.localhostx, so
        /// OnWebResourceRequested checks the exact host again through IsOwnRequest.
        /// </summary>
        private const string UrlFilter = "https://find.localhost*";
        /// <summary>
        /// Headers are joined with CRLF into one block; Content-Length is 0 because every response
        /// here is created with null content. Max-Age 86400 lets a preflight answer be cached for
        /// one day.
        /// </summary>
        private const string CorsHeaders = "Access-Control-Allow-Origin: *\r\n" +
            "Access-Control-Allow-Methods: GET, POST, PUT, OPTIONS\r\n" +
            "Access-Control-Allow-Headers: *\r\n" +
            "Access-Control-Max-Age: 86400\r\n" +
            "Content-Length: 0\r\n";

        /// <summary>
        /// Used only to tag log messages.
        /// </summary>
        private readonly int _browserId;
        /// <summary>
        /// Set by Register and cleared by Unregister; ExecuteScript does nothing while it is null.
        /// </summary>
        private CoreWebView2 _core;
        private string _lastText = string.Empty;

        public WebView2FindSchemeRegistrar(int browserId)
        {
            _browserId = browserId;
        }

        public string LastText
        {
            get { return _lastText; }
        }

        public void Register(CoreWebView2 core)
        {
            if (core == null)
            {
                return;
            }

            _core = core;
            core.AddWebResourceRequestedFilter(UrlFilter, CoreWebView2WebResourceContext.All);
            core.WebResourceRequested += OnWebResourceRequested;

            Log.InfoFormat("Browser {0}: WebView2 find scheme filter registered.", _browserId);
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
                Log.Warn("Failed to unregister WebView2 find scheme filter", ex);
            }
            finally
            {
                // Cleared even when unhooking throws, so no later script runs against a core this
                // instance has given up.
                _core = null;
            }
        }

        private void OnWebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            var core = sender as CoreWebView2;
            if (core == null)
            {
                return;
            }

            // The handler can receive requests matched by other filters on the same core, so
            // anything not for find.localhost is left untouched.
            if (!IsOwnRequest(e.Request?.Uri))
            {
                return;
            }

            try
            {
                var method = e.Request?.Method ?? "GET";
                // A CORS preflight gets 204 with the headers and stops here, so it never triggers
                // a search.
                if (string.Equals(method, "OPTIONS", StringComparison.OrdinalIgnoreCase))
                {
                    e.Response = core.Environment.CreateWebResourceResponse(
                        null,
                        204,
                        "No Content",
                        CorsHeaders);
                    return;
                }

                // The 200 response is set before parsing, so an unparseable or parameterless URL
                // still gets an empty OK answer.
                e.Response = core.Environment.CreateWebResourceResponse(
                    null,
                    200,
                    "OK",
                    CorsHeaders);

                var findRequest = ParseRequest(e.Request?.Uri);
                if (findRequest == null)
                {
                    return;
                }

                HandleFindRequest(findRequest);
            }
            catch (Exception ex)
            {
                // The exception is passed separately from the format arguments, which fill {0} and
                // {1}.
                Log.ErrorFormat("Browser {0}: exception while handling find request {1}", 
                    ex, _browserId, e.Request?.Uri);
            }
        }

        private static bool IsOwnRequest(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return false;
            }

            Uri parsed;
            return Uri.TryCreate(uri, UriKind.Absolute, out parsed)
                && string.Equals(parsed.Host, "find.localhost", StringComparison.OrdinalIgnoreCase);
        }

        private void HandleFindRequest(WebView2FindRequest request)
        {
            // Missing text and empty text both count as a stop request, which clears the current
            // selection instead of searching.
            _lastText = request.Text ?? string.Empty;
            if (string.IsNullOrEmpty(request.Text))
            {
                Log.InfoFormat("Browser {0}: stopping finding, because empty text provided in search request: {1}", _browserId, request);
                ExecuteScript("window.getSelection && window.getSelection().removeAllRanges();");
                return;
            }

            Log.InfoFormat("Browser {0}: handling find request: {1}", _browserId, request);

            // The window.find arguments are text, case sensitivity, backwards, wrap around (true),
            // whole word (false), search in frames (true) and show dialog (false). Braces are
            // doubled so string.Format keeps them as literal JavaScript braces.
            var script = string.Format(CultureInfo.InvariantCulture,
                "(function(){{ try {{ return window.find({0}, {1}, {2}, true, false, true, false); }} catch(e) {{ return false; }} }})();",
                ToJsString(request.Text),
                ToJsBool(request.MatchCase),
                ToJsBool(request.Backward));
            ExecuteScript(script);
        }

        private void ExecuteScript(string script)
        {
            // Copied to a local variable so the null check and the call use the same instance even
            // if Unregister clears the field in between.
            var core = _core;
            if (core == null)
            {
                return;
            }

            try
            {
                var task = core.ExecuteScriptAsync(script);
                if (task != null)
                {
                    // The script runs without being awaited; this continuation runs only if the
                    // task faults and just logs the failure.
                    task.ContinueWith(t =>
                    {
                        Log.Warn("Failed to execute find script", t.Exception);
                    }, TaskContinuationOptions.OnlyOnFaulted);
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to execute find script", ex);
            }
        }

        private static WebView2FindRequest ParseRequest(string requestUri)
        {
            if (string.IsNullOrEmpty(requestUri))
            {
                return null;
            }

            Log.InfoFormat("Search request received: {0}", requestUri);
            Uri uri;
            if (!Uri.TryCreate(requestUri, UriKind.Absolute, out uri))
            {
                return null;
            }

            var parameters = GetUrlParameters(uri);
            string textParam;
            parameters.TryGetValue("text", out textParam);
            var matchCase = GetBool(parameters, "matchCase");
            var backward = GetBool(parameters, "backward");
            // onNext is read and stored on the request, but HandleFindRequest does not use it.
            var onNext = GetBool(parameters, "onNext");

            return new WebView2FindRequest(textParam, matchCase, backward, onNext);
        }

        private static bool GetBool(IDictionary<string, string> parameters, string name)
        {
            string raw;
            // Only values bool.TryParse accepts as true count, such as "true" or "True"; "1",
            // "yes", a missing key or an empty value all give false.
            return parameters.TryGetValue(name, out raw) && bool.TryParse(raw, out var value) && value;
        }

        private static IDictionary<string, string> GetUrlParameters(Uri uri)
        {
            // Keys are matched case-insensitively, and a repeated key keeps its last value.
            var results = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var query = uri.Query;
            if (string.IsNullOrEmpty(query))
            {
                return results;
            }

            // Uri.Query includes the leading '?', which is removed before splitting.
            foreach (var segment in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = segment.IndexOf('=');
                if (separator < 0)
                {
                    // A segment without '=' maps its key to an empty string.
                    results[Uri.UnescapeDataString(segment)] = string.Empty;
                    continue;
                }

                var key = Uri.UnescapeDataString(segment.Substring(0, separator));
                // '+' is turned into a space before unescaping, so an encoded plus stays a plus:
                // "a+b%2Bc" becomes "a b+c". Keys are unescaped without this step.
                var value = Uri.UnescapeDataString(segment.Substring(separator + 1).Replace("+", " "));
                results[key] = value;
            }

            return results;
        }

        private static string ToJsBool(bool value)
        {
            return value ? "true" : "false";
        }

        private static string ToJsString(string value)
        {
            // JSON serialization produces a double-quoted, escaped string literal, so quotes or
            // backslashes in the search text stay inside the window.find argument.
            return JsonConvert.SerializeObject(value ?? string.Empty);
        }
    }
}
