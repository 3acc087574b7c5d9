// Stand-in for the Plexus interop client library: ProvidedServiceDefinition, the services a client
// offers, built from typed handlers and bound to the client's marshaller when the client is made.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plexus.Channels;

namespace Plexus.Interop
{
    public sealed class ProvidedServiceDefinition
    {
        private ProvidedServiceDefinition(string id, string alias, IReadOnlyDictionary<string, Func<IMarshallerProvider, ProvidedMethod>> methods)
        {
            Id = id;
            Alias = alias;
            Methods = methods;
        }

        public string Id { get; }
        public string Alias { get; }
        internal IReadOnlyDictionary<string, Func<IMarshallerProvider, ProvidedMethod>> Methods { get; }

        public sealed class Builder
        {
            private readonly string _id;
            private readonly string _alias;
            private readonly Dictionary<string, Func<IMarshallerProvider, ProvidedMethod>> _methods = new Dictionary<string, Func<IMarshallerProvider, ProvidedMethod>>();

            internal Builder(string id, string alias)
            {
                _id = id;
                _alias = alias;
            }

            public Builder WithUnaryMethod<TRequest, TResponse>(string methodId, UnaryMethodHandler<TRequest, TResponse> handler)
            {
                _methods[methodId] = marshallers => ProvidedMethod.Unary(handler, marshallers);
                return this;
            }

            public Builder WithServerStreamingMethod<TRequest, TResponse>(string methodId, ServerStreamingMethodHandler<TRequest, TResponse> handler)
            {
                _methods[methodId] = marshallers => ProvidedMethod.ServerStreaming(handler, marshallers);
                return this;
            }

            public Builder WithClientStreamingMethod<TRequest, TResponse>(string methodId, ClientStreamingMethodHandler<TRequest, TResponse> handler)
            {
                _methods[methodId] = marshallers => ProvidedMethod.ClientStreaming(handler, marshallers);
                return this;
            }

            public Builder WithDuplexStreamingMethod<TRequest, TResponse>(string methodId, DuplexStreamingMethodHandler<TRequest, TResponse> handler)
            {
                _methods[methodId] = marshallers => ProvidedMethod.DuplexStreaming(handler, marshallers);
                return this;
            }

            internal ProvidedServiceDefinition Build() => new ProvidedServiceDefinition(_id, _alias, new Dictionary<string, Func<IMarshallerProvider, ProvidedMethod>>(_methods));
        }
    }

    /// <summary>A provided method working on encoded messages, as the broker hands them on.</summary>
    internal sealed class ProvidedMethod
    {
        public MethodType Type { get; private set; }
        public Func<byte[], MethodCallContext, Task<byte[]>> InvokeUnary { get; private set; }
        public Func<byte[], Func<byte[], Task>, MethodCallContext, Task> InvokeServerStreaming { get; private set; }

        /// <summary>Client and duplex streaming: takes the consumer's request stream, sends each
        /// response (duplex) and ends with the one response (client streaming) or null.</summary>
        public Func<IReadableChannel<byte[]>, Func<byte[], Task>, MethodCallContext, Task<byte[]>> InvokeStreaming { get; private set; }

        public static ProvidedMethod Unary<TRequest, TResponse>(UnaryMethodHandler<TRequest, TResponse> handler, IMarshallerProvider marshallers)
        {
            var requestMarshaller = marshallers.GetMarshaller<TRequest>();
            var responseMarshaller = marshallers.GetMarshaller<TResponse>();
            return new ProvidedMethod
            {
                Type = MethodType.Unary,
                InvokeUnary = async (request, context) =>
                {
                    var response = await handler(requestMarshaller.DecodeFromBytes(request), context).ConfigureAwait(false);
                    return responseMarshaller.EncodeToBytes(response);
                },
            };
        }

        public static ProvidedMethod ServerStreaming<TRequest, TResponse>(ServerStreamingMethodHandler<TRequest, TResponse> handler, IMarshallerProvider marshallers)
        {
            var requestMarshaller = marshallers.GetMarshaller<TRequest>();
            var responseMarshaller = marshallers.GetMarshaller<TResponse>();
            return new ProvidedMethod
            {
                Type = MethodType.ServerStreaming,
                InvokeServerStreaming = async (request, send, context) => await SendResponses(handler, requestMarshaller.DecodeFromBytes(request), send, responseMarshaller, context).ConfigureAwait(false),
            };
        }

        public static ProvidedMethod ClientStreaming<TRequest, TResponse>(ClientStreamingMethodHandler<TRequest, TResponse> handler, IMarshallerProvider marshallers)
        {
            var requestMarshaller = marshallers.GetMarshaller<TRequest>();
            var responseMarshaller = marshallers.GetMarshaller<TResponse>();
            return new ProvidedMethod
            {
                Type = MethodType.ClientStreaming,
                InvokeStreaming = async (requests, send, context) =>
                {
                    var decoded = new BufferedChannel<TRequest>();
                    requests.Forward(decoded, requestMarshaller.DecodeFromBytes, context.CancellationToken);
                    var response = await handler(decoded, context).ConfigureAwait(false);
                    return responseMarshaller.EncodeToBytes(response);
                },
            };
        }

        public static ProvidedMethod DuplexStreaming<TRequest, TResponse>(DuplexStreamingMethodHandler<TRequest, TResponse> handler, IMarshallerProvider marshallers)
        {
            var requestMarshaller = marshallers.GetMarshaller<TRequest>();
            var responseMarshaller = marshallers.GetMarshaller<TResponse>();
            return new ProvidedMethod
            {
                Type = MethodType.DuplexStreaming,
                InvokeStreaming = async (requests, send, context) =>
                {
                    var decoded = new BufferedChannel<TRequest>();
                    requests.Forward(decoded, requestMarshaller.DecodeFromBytes, context.CancellationToken);
                    await SendResponses<IReadableChannel<TRequest>, TResponse>(handler.Invoke, decoded, send, responseMarshaller, context).ConfigureAwait(false);
                    return null;
                },
            };
        }

        /// <summary>
        /// Runs a streaming handler and sends each response it writes, encoded, until it completes.
        /// </summary>
        private static async Task SendResponses<TRequest, TResponse>(ServerStreamingMethodHandler<TRequest, TResponse> handler, TRequest request, Func<byte[], Task> send, IMarshaller<TResponse> responseMarshaller, MethodCallContext context)
        {
            var responses = new BufferedChannel<TResponse>();
            var handling = RunHandler(handler, request, responses, context);
            await responses.In.ConsumeAsync(response => send(responseMarshaller.EncodeToBytes(response)), context.CancellationToken).ConfigureAwait(false);
            await handling.ConfigureAwait(false);
        }

        private static async Task RunHandler<TRequest, TResponse>(ServerStreamingMethodHandler<TRequest, TResponse> handler, TRequest request, BufferedChannel<TResponse> responses, MethodCallContext context)
        {
            try
            {
                await handler(request, responses.Out, context).ConfigureAwait(false);
                responses.TryComplete();
            }
            catch (Exception e)
            {
                responses.TryTerminate(e);
                throw;
            }
        }
    }
}
