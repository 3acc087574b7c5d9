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

            internal ProvidedServiceDefinition Build() => new ProvidedServiceDefinition(_id, _alias, new Dictionary<string, Func<IMarshallerProvider, ProvidedMethod>>(_methods));
        }
    }

    /// <summary>A provided method working on encoded messages, as the broker hands them on.</summary>
    internal sealed class ProvidedMethod
    {
        public MethodType Type { get; private set; }
        public Func<byte[], MethodCallContext, Task<byte[]>> InvokeUnary { get; private set; }
        public Func<byte[], Func<byte[], Task>, MethodCallContext, Task> InvokeServerStreaming { get; private set; }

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
                InvokeServerStreaming = async (request, send, context) =>
                {
                    var responses = new BufferedChannel<TResponse>();
                    var handling = RunHandler(handler, requestMarshaller.DecodeFromBytes(request), responses, context);
                    await responses.In.ConsumeAsync(response => send(responseMarshaller.EncodeToBytes(response)), context.CancellationToken).ConfigureAwait(false);
                    await handling.ConfigureAwait(false);
                },
            };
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
