using BrariVan.Synapse.WebBrowser.Transport.EventSource;
using BrariVan.Synapse.WebBrowser.Transport.EventSource.Protocol;

using System.Net;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Transport.EventSource
{
    /// <summary>
    /// Turns a posted payload into a request message and hands it to the inbox, reporting an HTTP
    /// status for the client.
    /// </summary>
    internal sealed class SynapseInHandler
    {
        private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger(typeof(SynapseInHandler));

        private readonly IMessageInbox _inbox;
        private readonly RequestSerialiser _serialiser;

        public SynapseInHandler(IMessageInbox inbox)
        {
            _inbox = inbox;
            _serialiser = new RequestSerialiser();
        }

        /// <summary>
        /// Deserialises a posted request message and posts it to the inbox.
        /// </summary>
        /// <param name="payload">message payload</param>
        /// <param name="resultCode">The result code that should be returned to the client</param>
        /// <param name="resultMessage">The result message that should be returned to the client</param>
        public void Process(string payload, out HttpStatusCode resultCode, out string resultMessage)
        {
            // Defaults to success; only a payload that deserialises to null turns into 400.
            resultCode = HttpStatusCode.OK;
            resultMessage = "OK";

            var message = _serialiser.Deserialise(payload);

            if (message == null)
            {
                resultCode = HttpStatusCode.BadRequest;
                resultMessage = "Cannot recognize request message in the posted data";
                Log.Error(resultMessage);
                return;
            }

            // The full payload is logged only after it has been recognised as a message.
            Log.DebugFormat("Message received '{0}'", payload);

            _inbox.Post(message);
        }
    }
}
