/*
 * Answers every request routed to it with an empty 200 response whose status text is Enabled and
 * whose CORS header allows any origin. It uses CEF's legacy handler path: Open and Read decline,
 * so ProcessRequest and ReadResponse are used instead. ProcessRequest continues at once, and
 * ReadResponse ends the body without writing anything.
 */
using System.IO;
using System.Net;

using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Host.Synapse.Handler
{
    internal sealed class BeaconHandler : CefResourceHandler
    {
        protected override void Cancel() { }

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            response.Status = (int)HttpStatusCode.OK;
            response.StatusText = "Enabled";

            var nameValueCollection = response.GetHeaderMap();
            nameValueCollection.Set("Access-Control-Allow-Origin", "*");
            response.SetHeaderMap(nameValueCollection);

            // -1 marks the length as unknown, so the body ends when ReadResponse returns false.
            responseLength = -1;

            redirectUrl = null;
        }

        protected override bool Skip(long bytesToSkip, out long bytesSkipped, CefResourceSkipCallback callback)
        {
            // A negative count returned with false reports that skipping is not supported.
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
            bytesRead = 0;
            return false;
        }
    }
}
