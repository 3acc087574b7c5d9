/*
 * Answers a request with an empty response that carries the status code and status text given to
 * the constructor, plus a CORS header allowing any origin. The message travels only as the HTTP
 * status text and never in the body, because ReadResponse ends the stream at once. Open and Read
 * decline, so CEF falls back to ProcessRequest and ReadResponse.
 */
using System.IO;
using System.Net;

using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Host.Synapse.Handler
{
    internal sealed class ErrorHandler : CefResourceHandler
    {
        private readonly string _errorMessage;
        private readonly HttpStatusCode _code;

        public ErrorHandler(string errorMessage, HttpStatusCode code)
        {
            _errorMessage = errorMessage;
            _code = code;
        }

        protected override void Cancel() { }

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            response.Status = (int)_code;
            response.StatusText = _errorMessage;

            var nameValueCollection = response.GetHeaderMap();
            nameValueCollection.Set("Access-Control-Allow-Origin", "*");
            response.SetHeaderMap(nameValueCollection);

            responseLength = -1;

            redirectUrl = null;
        }

        protected override bool Skip(long bytesToSkip, out long bytesSkipped, CefResourceSkipCallback callback)
        {
            bytesSkipped = -2L;
            return false;
        }

        protected override bool Read(Stream dataOut, int bytesToRead, out int bytesRead, CefResourceReadCallback callback)
        {
            callback.Dispose();
            bytesRead = -1;
            return false;
        }

        protected override bool Open(CefRequest request, out bool handleRequest, CefCallback callback)
        {
            // Releasing the unused callback and returning false with handleRequest false selects
            // the ProcessRequest path.
            callback.Dispose();
            handleRequest = false;
            return false;
        }

        protected override bool ProcessRequest(CefRequest request, CefCallback callback)
        {
            callback.Continue();
            return true;
        }

        protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            // Returning false with zero bytes read ends the response with an empty body.
            bytesRead = 0;
            return false;
        }
    }
}
