/*
 * Calls remote methods by service and method name, taking JSON text in and returning JSON tokens,
 * with no generated stubs. The registry's metadata is used to check each method's kind, and its
 * encoder turns JSON into the binary payload for the method's input message and back for its
 * output message. The base client carries these payloads as raw byte arrays. `CallUnary` sends one
 * request and decodes one reply. `Subscribe` rejects unary methods, then hands the encoded request
 * to the stream factory together with this client, and keeps the returned stream in a lock-guarded
 * map keyed by stream id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.Exceptions;
using Newtonsoft.Json.Linq;
using Plexus;
using Plexus.Interop;
using Plexus.Interop.Metamodel;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient
{
    public class GenericPlexusClient : ClientBase, IGenericPlexusClient
    {
        private readonly IPlexusRegistry _plexusRegistry;
        private ISubscriptionStreamFactory _subscriptionStreamFactory;

        private readonly object _subscriptionsLock = new object();

        /// <summary>
        /// Holds each subscription stream created here under its `Id`. It is only touched inside
        /// `_subscriptionsLock`, and a stream with an existing id replaces the earlier entry.
        /// </summary>
        private readonly
            System.Collections.Generic.Dictionary<
                string,
                ISubscriptionStream
            > _subscriptions =
                new Dictionary<string, ISubscriptionStream>();

        /// <summary>
        /// The base constructor runs before this body and already reads `plexusRegistry.Encoder`,
        /// so a null registry fails there, before any field is set.
        /// </summary>
        internal GenericPlexusClient(
            string appId,
            UniqueId applicationInstanceId,
            string plexusWorkingDirectory,
            IPlexusRegistry plexusRegistry,
            ISubscriptionStreamFactory subscriptionStreamFactory
        ) : base(CreateClientOptions(appId, applicationInstanceId, plexusWorkingDirectory, plexusRegistry.Encoder))
        {
            _plexusRegistry = plexusRegistry;
            _subscriptionStreamFactory = subscriptionStreamFactory;
        }

        /// <summary>
        /// The registry's encoder is passed as the marshaller. With `PlexusRegistry` this is
        /// `MessageEncoder`, which only hands out byte-array marshallers, so every call made
        /// through this client must use `byte[]` payloads.
        /// </summary>
        private static ClientOptions CreateClientOptions(string appId, UniqueId applicationInstanceId,
            string plexusWorkingDir, IMarshallerProvider encoder)
        {
            return new ClientOptionsBuilder()
                .WithDefaultConfiguration()
                .WithMarshaller(encoder)
                .WithApplicationId(appId)
                .WithAppInstanceId(applicationInstanceId)
                .WithBrokerWorkingDir(plexusWorkingDir)
                .Build();
        }

        public async Task<JToken> CallUnary(string service, string method, string request, bool includeEmptyObjects)
        {
            // `ApplicationId` is the app id the client was built with. An unknown application,
            // service or method throws from the registry before anything is sent.
            var consumedMethod = _plexusRegistry.GetConsumedMethod(ApplicationId, service, method);
            if (consumedMethod.Type != MethodType.Unary)
            {
                throw new UnaryCallOnStreamMethodException(
                    $"Can't call {consumedMethod.Name} ({consumedMethod.Type}) method as unary. Subscribe to this method instead");
            }

            var serviceId = new MethodCallDescriptor(MethodReference.Create(service, method));

            var reqMessageId = consumedMethod.InputMessage.Id;
            // A null or empty request sends a null payload instead of an encoded empty message.
            // Any other text must be valid JSON, or `JToken.Parse` throws before the call.
            var encodedRequest = string.IsNullOrEmpty(request) ? null : Encoder.EncodeMessage(
                JToken.Parse(request),
                reqMessageId
            );

            // Both generic arguments are `byte[]`, which is the only type the byte marshaller
            // accepts.
            var response = await CallInvoker.CallUnary<byte[], byte[]>(
                serviceId,
                encodedRequest,
                null
            );

            var outputMessageId = consumedMethod.OutputMessage.Id;
            // `includeEmptyObjects` is passed unchanged into the decode context, where it decides
            // how empty parts of the reply appear in the returned token.
            var decodedResponse = Encoder.DecodeMessage(response, outputMessageId, includeEmptyObjects);

            return decodedResponse;
        }

        /// <summary>
        /// Subscribes to a channel and allows multiple responses to be received through a stream
        /// </summary>
        /// <param name="service">Service to subscribe to</param>
        /// <param name="method">Method to subscribe to</param>
        /// <param name="request">Request to be sent</param>
        /// <returns>A stream of responses wrapped in an object</returns>
        /// <exception cref="SubscriptionToUnaryMethodException">This is thrown when trying to subscribe to a unary method</exception>
        public ISubscriptionStream Subscribe(string service, string method, string request)
        {
            var consumedMethod = _plexusRegistry.GetConsumedMethod(ApplicationId, service, method);
            if (consumedMethod.Type == MethodType.Unary)
            {
                throw new SubscriptionToUnaryMethodException(
                    $"Can't call {consumedMethod.Type} method as unary");
            }

            var serviceId = MethodReference.Create(service, method);
            var reqMessageId = consumedMethod.InputMessage.Id;
            // The request is encoded with the method's input message id, the same way `CallUnary`
            // encodes its request.
            var encodedRequest = Encoder.EncodeMessage(request, reqMessageId);

            // The factory gets this client and the encoder, so the stream can send the encoded
            // request and decode its own responses.
            var subscription = _subscriptionStreamFactory.Create(
                consumedMethod,
                serviceId,
                this,
                encodedRequest,
                Encoder
            );

            // The lock keeps concurrent `Subscribe` calls from writing to the dictionary at the
            // same time.
            lock (_subscriptionsLock)
            {
                _subscriptions[subscription.Id] = subscription;
            }

            return subscription;
        }

        /// <summary>
        /// Read through the registry on each access. `PlexusRegistry` builds its encoder lazily,
        /// once.
        /// </summary>
        private IMessageEncoder Encoder => _plexusRegistry.Encoder;
    }
}
