/*
 * Opens a streaming interop call for a method and wraps it in a SubscriptionStream with a
 * process-wide numeric id. The call kind follows the method type: server streaming sends the
 * encoded request at once, while client and duplex streaming open without a request.
 */
using System;
using System.Threading;
using Plexus.Interop;
using Plexus.Interop.Metamodel;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient
{
    public class SubscriptionStreamFactory : ISubscriptionStreamFactory
    {
        /// <summary>
        /// Static, so ids are shared across all factory instances; Interlocked makes them unique
        /// under concurrent calls and the first id is 1.
        /// </summary>
        private static int _counter;

        public ISubscriptionStream Create(IMethod method, MethodReference methodReference, IGenericPlexusClient client, byte[] data, IMessageEncoder encoder)
        {
            var id = Interlocked.Increment(ref _counter);
            var invoker = client.CallInvoker;
            switch (method.Type)
            {
                case MethodType.ServerStreaming:
                    // Only this branch uses data; the client and duplex branches ignore it.
                    var serverStreaming = invoker.CallServerStreaming<byte[], byte[]>(methodReference, data);
                    return new SubscriptionStream(method, serverStreaming, id, encoder);
                case MethodType.ClientStreaming:
                    var clientStreaming = invoker.CallClientStreaming<byte[], byte[]>(methodReference);
                    return new SubscriptionStream(method, clientStreaming, id, encoder);
                case MethodType.DuplexStreaming:
                    var duplexStreaming = invoker.CallDuplexStreaming<byte[], byte[]>(methodReference);
                    return new SubscriptionStream(method, duplexStreaming, id, encoder);

                default:
                    // Unary methods land here, so they cannot be subscribed to through this
                    // factory.
                    throw new ArgumentOutOfRangeException(nameof(method.Type));
            }
        }
    }
}
