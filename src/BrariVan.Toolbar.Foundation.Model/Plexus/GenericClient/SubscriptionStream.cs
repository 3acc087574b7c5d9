/*
 * Wraps one open streaming call and pulls its responses as JSON. Raw byte messages buffered on the
 * call's response channel are decoded through the message encoder against the method's output
 * message type. PullData can drop buffered messages, waits when nothing is buffered, and returns
 * either every message gathered or only the last one. Unsubscribe cancels the underlying call.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plexus.Channels;
using Plexus.Interop;
using Plexus.Interop.Metamodel;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient
{
    public class SubscriptionStream : ISubscriptionStream
    {
        #region fields

        private readonly IMethod              _method;
        private readonly IMethodCall          _call;
        private readonly IMessageEncoder      _messageEncoder;

        #endregion

        #region properies

        public string Id { get; }

        #endregion

        #region constructor

        internal SubscriptionStream(IMethod method, IMethodCall call, int id, IMessageEncoder messageEncoder)
        {
            // The id joins service id, method name and the counter value, e.g. service "Svc",
            // method "Sub" and counter 7 give "Svc.Sub.7".
            Id = method.Service.Id + "."
                                   + method.Name + "."
                                   + id;
            _call = call;
            _messageEncoder = messageEncoder;
            _method = method;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reading has three phases: take everything already buffered; if that yields nothing, wait
        /// for new data; then take whatever is buffered after the wait.
        /// </summary>
        public async Task<JToken> PullData(bool discardAccumulatedMessages, bool onlyLastMessage, bool includeEmptyObjects)
        {
            var responseStream = ResponseStream;
            // A completed stream throws at once instead of returning an empty result.
            if (responseStream.IsCompleted())
            {
                throw new Exception("Attempt to read from completed stream " + Id);
            }

            byte[] msg;

            // Draining first means the result only contains messages read after this point, which
            // in practice comes from the wait below.
            if (discardAccumulatedMessages)
            {
                while (responseStream.TryRead(out msg)) { }
            }

            var response = new JArray();

            while (responseStream.TryRead(out msg))
            {
                var messageData = _messageEncoder.DecodeMessage(msg, _method.OutputMessage.Id, includeEmptyObjects);
                response.Add(messageData);
            }

            if (response.Count == 0)
            {
                // A false result means the stream ended before any message arrived, which is
                // reported as an error rather than an empty array.
                if (!await responseStream.WaitReadAvailableAsync())
                {
                    throw new Exception($"Stream {Id} completed while waiting for data");
                }
            }

            while (responseStream.TryRead(out msg))
            {
                var messageData = _messageEncoder.DecodeMessage(msg, _method.OutputMessage.Id, includeEmptyObjects);
                response.Add(messageData);
            }

            // With onlyLastMessage the newest decoded message is returned alone; otherwise the
            // full array comes back in arrival order.
            return onlyLastMessage ? response.Last : response;
        }

        /// <summary>
        /// Only server-streaming and duplex calls have a response channel, so PullData on a
        /// client-streaming subscription throws here.
        /// </summary>
        private IReadableChannel<byte[]> ResponseStream
        {
            get
            {
                if (_call is IServerStreamingMethodCall<byte[]> serverStreaming)
                {
                    return serverStreaming.ResponseStream;
                }

                if (_call is IDuplexStreamingMethodCall<byte[], byte[]> duplexStreaming)
                {
                    return duplexStreaming.ResponseStream;
                }

                throw new Exception("Response stream is unavailable for ClientStreaming subscription " + Id);
            }
        }

        public async Task Unsubscribe()
        {
            await _call.CancelAsync();
        }

        #endregion
    }
}
