/*
 * Receives one request message posted by the page and hands it to an IMessageInbox. ProcessRequest
 * reads the post body, decodes it as UTF-8 and deserialises it with a RequestSerialiser. A
 * recognised message is posted to the inbox; otherwise the stored status switches to 400 with an
 * explanatory text. GetResponseHeaders runs after ProcessRequest continues, so it reports that
 * outcome, and the body is always empty.
 */
using System.IO;
using System.Net;
using System.Text;

using Common.Logging;

using BrariVan.Synapse.WebBrowser.Transport.EventSource;
using BrariVan.Synapse.WebBrowser.Transport.EventSource.Protocol;
using BrariVan.Synapse.WebBrowser.Transport.Message;

using Xilium.CefGlue;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Host.Synapse.Handler
{
    internal sealed class SynapseInHandler : CefResourceHandler
    {
        private static readonly ILog Log = LogManager.GetLogger<SynapseInHandler>();

        private readonly IMessageInbox          _inbox;
        private readonly RequestSerialiser      _serialiser;
        /// <summary>
        /// Starts as 200 OK and is changed only by ProcessRequest, when the body cannot be turned
        /// into a message.
        /// </summary>
        private          HttpStatusCode         _resultCode;
        private          string                 _resultMessage;

        public SynapseInHandler(IMessageInbox inbox)
        {
            _inbox      = inbox;
            _serialiser = new RequestSerialiser();

            _resultCode    = HttpStatusCode.OK;
            _resultMessage = "OK";
        }

        protected override void Cancel() { }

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
            callback.Dispose();
            handleRequest = false;
            return false;
        }

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            response.Status = (int)_resultCode;
            response.StatusText = _resultMessage;

            var nameValueCollection = response.GetHeaderMap();
            nameValueCollection.Set("Access-Control-Allow-Origin", "*");
            response.SetHeaderMap(nameValueCollection);

            responseLength = -1;

            redirectUrl = null;
        }

        protected override bool ProcessRequest(CefRequest request, CefCallback callback)
        {
            Log.Debug("Processing request");

            IRequestMessage message = Process(request);

            // A null message covers both a rejected post body and text the serialiser returned
            // null for.
            if (message == null)
            {
                _resultCode    = HttpStatusCode.BadRequest;
                _resultMessage = "Cannot recognize request message in the posted data";

                Log.Error(_resultMessage);
            }
            else
            {
                _inbox.Post(message);
            }

            // Continue is called on both paths, so the failed case still completes with the 400
            // status instead of leaving the request waiting.
            callback.Continue();
            return true;
        }

        protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            bytesRead = 0;
            return false;
        }

        private IRequestMessage Process(CefRequest request)
        {
            var postData = request.PostData;

            // Exactly one post-data element is accepted. A missing body, or a body split into
            // several elements, is rejected and logged with its element count.
            if (postData == null || postData.Count != 1)
            {
                int count = postData != null ? postData.Count : 0;
                Log.Error($"Received {count} items, while expected 1.");

                return null;
            }

            // The element's raw bytes are decoded as UTF-8 before deserialising, so the page must
            // send UTF-8 text.
            byte[] bytes = postData.GetElements()[0].GetBytes();
            string data  = Encoding.UTF8.GetString(bytes);

            Log.Debug($"Message received '{data}'");

            return _serialiser.Deserialise(data);
        }
    }
}
