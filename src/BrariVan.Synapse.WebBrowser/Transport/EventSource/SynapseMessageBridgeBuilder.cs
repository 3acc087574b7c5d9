/*
 * Collects the transports a browser session needs through setters. Build then checks that all
 * three were set, creates a JS bridge with options for the browser id, and initializes it
 * synchronously. It returns the bridge wrapped with the message inbox in an EventSourceSession.
 * Expired reports whether one second has passed since construction.
 */
using System;
using Common.Logging;

namespace BrariVan.Synapse.WebBrowser.Transport.EventSource
{
    public sealed class SynapseMessageBridgeBuilder
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(1);
        private static readonly ILog Log = LogManager.GetLogger<SynapseMessageBridgeBuilder>();

        public SynapseMessageBridgeBuilder(int browserId, ISynapseJsOptionsFactory optionsFactory)
        {
            _optionsFactory = optionsFactory;
            _browserId = browserId;
            _timeStamp = DateTime.UtcNow;
        }

        private IOutboxTransport _outbox;
        private IInboxTransport _inbox;
        private IMessageInbox _messageInbox;
        private readonly ISynapseJsOptionsFactory _optionsFactory;
        private readonly int _browserId;
        private readonly DateTime _timeStamp;

        /// <summary>
        /// Measured in UTC from construction, so a builder created at time t reads as expired from
        /// t + 1 s onward, whether or not Build was called.
        /// </summary>
        public bool Expired => DateTime.UtcNow - _timeStamp >= Timeout;

        public void SetOutboxTransport(IOutboxTransport transport)
        {
            _outbox = transport;
        }

        public void SetInboxTransport(IInboxTransport inbox)
        {
            _inbox = inbox;
        }

        public void SetMessageInbox(IMessageInbox messageInbox)
        {
            _messageInbox = messageInbox;
        }

        public EventSourceSession Build()
        {
            CheckRequired(_outbox);
            CheckRequired(_inbox);
            CheckRequired(_messageInbox);
            
            var jsBridge = new SynapseMessageJsBridge(_optionsFactory.Create(_browserId), _inbox, _outbox);
            Log.Info($"Initializing Synapse Message JS Bridge for browser Id: {_browserId}");
            // Build blocks until Initialize finishes. GetAwaiter().GetResult() rethrows its
            // exception directly rather than as an AggregateException.
            jsBridge.Initialize().GetAwaiter().GetResult();

            return new EventSourceSession(jsBridge, _messageInbox);
        }

        /// <summary>
        /// T is the static type of the argument, so the error names the interface type, for example
        /// IOutboxTransport.
        /// </summary>
        private void CheckRequired<T>(T value) where T : class
        {
            if (value == null)
            {
                throw new ArgumentException($"Cannot build Event stream session, ${typeof(T)} is not provided.");
            }
        }
    }
}
