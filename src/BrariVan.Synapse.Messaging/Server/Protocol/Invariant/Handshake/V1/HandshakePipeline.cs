/*
 * Wraps an IHandshakeProcessor as a pipeline stage. Start and Handle are passed straight through
 * under the disposable lock, and each request the processor publishes is re-published on the
 * pipeline's own subject, so consumers subscribe to the pipeline rather than to the processor.
 */
using System;
using System.Reactive.Subjects;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Protocol.Invariant.Handshake;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Protocol.Invariant.Handshake.V1
{
    internal class HandshakePipeline : DisposableObject, IHandshakePipeline
    {
        private readonly IHandshakeProcessor _processor;
        private readonly Subject<HandshakeRequest> _requestSubject;

        public HandshakePipeline(IHandshakeProcessor processor)
        {
            _processor = processor;
            // Both the processor subscription and the subject are anchored, so disposing the
            // pipeline stops forwarding requests.
            Anchors.Add(_processor.Subscribe(OnHandshakeRequest));

            _requestSubject = new Subject<HandshakeRequest>();

            Anchors.Add(_requestSubject);
        }

        public void Start(IMessagingConnection connection)
        {
            using (AccureDisposableLock())
            {
                _processor.Start(connection);
            }
        }

        public void Handle(HandshakeResponse response)
        {
            using (AccureDisposableLock())
            {
                _processor.Handle(response);
            }
        }

        public IDisposable Subscribe(IObserver<HandshakeRequest> observer)
        {
            using (AccureDisposableLock())
            {
                return _requestSubject.Subscribe(observer);
            }
        }

        private void OnHandshakeRequest(HandshakeRequest handshakeRequest)
        {
            // A plain Subject keeps nothing, so requests published while no observer is subscribed
            // are lost.
            _requestSubject.OnNext(handshakeRequest);
        }
    }
}
