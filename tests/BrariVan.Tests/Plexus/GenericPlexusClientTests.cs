/*
 * Sets up a throwaway broker directory whose metadata holds a small quote service. It then drives
 * GenericPlexusClientFactory and its clients against a provider written with raw byte handlers.
 * Requests and replies cross the broker as protobuf bytes built and read by hand, so the encoder's
 * JSON conversion is checked against a known wire layout. Within a test, the registry, its encoder
 * and the subscription factory are shared by every call, and each test instance gets its own
 * directories.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.Exceptions;
using Google.Protobuf;
using Plexus;
using Plexus.Channels;
using Plexus.Interop;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    /// <summary>
    /// The generic client: a call named by service and method, with a JSON request, is encoded from
    /// the broker metadata's interop.json, reaches the providing client's handler and comes back as JSON.
    /// </summary>
    public sealed class GenericPlexusClientTests : IDisposable
    {
        /// <summary>
        /// Declares two messages by field id, one service with one method of each call type, a
        /// providing app and a consuming app allowed all three methods. The method types are what
        /// the registry checks in MethodsAreCheckedAgainstTheRegistryBeforeAnyCall rely on.
        /// </summary>
        private const string InteropJson = @"{
  ""messages"": { ""nested"": { ""demo"": { ""nested"": {
    ""QuoteRequest"": { ""options"": { ""(.interop.message_id)"": ""demo.QuoteRequest"" }, ""fields"": { ""symbol"": { ""type"": ""string"", ""id"": 1 } } },
    ""Quote"": { ""options"": { ""(.interop.message_id)"": ""demo.Quote"" }, ""fields"": { ""symbol"": { ""type"": ""string"", ""id"": 1 }, ""price"": { ""type"": ""double"", ""id"": 2 } } }
  } } } },
  ""services"": [ { ""id"": ""demo.QuoteService"", ""methods"": [
    { ""name"": ""GetQuote"", ""request"": ""demo.QuoteRequest"", ""response"": ""demo.Quote"", ""type"": ""Unary"" },
    { ""name"": ""QuoteStream"", ""request"": ""demo.QuoteRequest"", ""response"": ""demo.Quote"", ""type"": ""ServerStreaming"" },
    { ""name"": ""QuoteFeed"", ""request"": ""demo.QuoteRequest"", ""response"": ""demo.Quote"", ""type"": ""DuplexStreaming"" } ] } ],
  ""applications"": [
    { ""id"": ""demo.Quotes"", ""provides"": [ { ""service"": ""demo.QuoteService"" } ] },
    { ""id"": ""demo.Screen"", ""consumes"": [ { ""service"": ""demo.QuoteService"", ""methods"": [ { ""name"": ""GetQuote"" }, { ""name"": ""QuoteStream"" }, { ""name"": ""QuoteFeed"" } ] } ] }
  ]
}";

        private readonly Directories _directories = new Directories();
        private readonly PlexusRegistry _registry;
        private readonly SubscriptionStreamFactory _subscriptions = new SubscriptionStreamFactory();
        private readonly GenericPlexusClientFactory _factory;

        public GenericPlexusClientTests()
        {
            // The metadata file is written before the registry and factory are created from the
            // same directories.
            File.WriteAllText(Path.Combine(_directories.MetadataDir, "interop.json"), InteropJson);
            _registry = new PlexusRegistry(_directories);
            _factory = new GenericPlexusClientFactory(_registry, null, _directories, _subscriptions);
        }

        /// <summary>
        /// Removes the working directory together with the metadata inside it.
        /// </summary>
        public void Dispose() => Directory.Delete(_directories.WorkingDir, true);

        /// <summary>
        /// Encodes a demo.Quote by hand. The symbol goes in as field 1, length-delimited, and the
        /// price 101.5 as field 2, a fixed 64-bit double, matching the ids in InteropJson.
        /// </summary>
        private static byte[] Quote(string symbol)
        {
            using (var stream = new MemoryStream())
            {
                var output = new CodedOutputStream(stream);
                output.WriteTag(1, WireFormat.WireType.LengthDelimited);
                output.WriteString(symbol);
                output.WriteTag(2, WireFormat.WireType.Fixed64);
                output.WriteDouble(101.5);
                // CodedOutputStream buffers, so it must be flushed before the MemoryStream holds
                // the bytes.
                output.Flush();
                return stream.ToArray();
            }
        }

        private async Task<IClient> ConnectQuoteProvider()
        {
            // GetQuote echoes the requested symbol, and QuoteFeed ignores its requests and writes
            // one quote for the caller. QuoteStream gets no handler here.
            var options = new ClientOptionsBuilder()
                .WithApplicationId("demo.Quotes")
                .WithBrokerWorkingDir(_directories.WorkingDir)
                .WithProvidedService("demo.QuoteService", s => s.WithUnaryMethod<byte[], byte[]>("GetQuote", (request, context) =>
                {
                    // Reads the request as raw protobuf. Tag 10 is field 1 with wire type 2, the
                    // symbol; any other field is skipped, and ReadTag gives 0 at the end of input.
                    var input = new CodedInputStream(request);
                    var symbol = "";
                    for (var tag = input.ReadTag(); tag != 0; tag = input.ReadTag())
                    {
                        if (tag == 10) symbol = input.ReadString(); else input.SkipLastField();
                    }
                    return Task.FromResult(Quote(symbol + "@" + context.ConsumerApplicationId));
                })
                .WithDuplexStreamingMethod<byte[], byte[]>("QuoteFeed", (requests, responses, context) =>
                    responses.WriteAsync(Quote("XYZ@" + context.ConsumerApplicationId))))
                .Build();
            var provider = new ClientBase(options);
            await provider.ConnectAsync();
            return provider;
        }

        [Fact]
        public async Task UnaryCallByNameReachesTheProviderAndAnswersInJson()
        {
            // The provider is connected around the consumer and disposed after it, so the call has
            // somewhere to go.
            using (await ConnectQuoteProvider())
            using (var screen = (IClient)await _factory.CreateClient("demo.Screen", UniqueId.Generate()))
            {
                await screen.ConnectAsync();

                var quote = await ((IGenericPlexusClient)screen).CallUnary("demo.QuoteService", "GetQuote", @"{ ""symbol"": ""ABC"" }", false);

                Assert.Equal("ABC@demo.Screen", (string)quote["symbol"]);
                Assert.Equal(101.5, (double)quote["price"]);
            }
        }

        [Fact]
        public async Task DuplexSubscriptionReachesTheProviderAndReadsItsMessagesInJson()
        {
            using (await ConnectQuoteProvider())
            using (var screen = (IClient)await _factory.CreateClient("demo.Screen", UniqueId.Generate()))
            {
                await screen.ConnectAsync();
                // The subscription is built from the registry's entry for demo.Screen consuming
                // QuoteFeed, together with a reference naming the same method.
                var method = _registry.GetConsumedMethod("demo.Screen", "demo.QuoteService", "QuoteFeed");

                var subscription = _subscriptions.Create(method, MethodReference.Create("demo.QuoteService", "QuoteFeed"), (IGenericPlexusClient)screen, null, _registry.Encoder);
                // One message is pulled, the only one the provider writes.
                var quote = await subscription.PullData(false, true, false);

                Assert.Equal("XYZ@demo.Screen", (string)quote["symbol"]);
                Assert.Equal(101.5, (double)quote["price"]);
            }
        }

        [Fact]
        public async Task MethodsAreCheckedAgainstTheRegistryBeforeAnyCall()
        {
            // The client is never connected here, so these failures come from the registry lookup
            // alone. A unary call on a streaming method, a subscription to a unary method and an
            // unknown method each throw their own exception.
            using (var screen = (IGenericPlexusClient)await _factory.CreateClient("demo.Screen", UniqueId.Generate()))
            {
                await Assert.ThrowsAsync<UnaryCallOnStreamMethodException>(() => screen.CallUnary("demo.QuoteService", "QuoteStream", "{}", false));
                Assert.Throws<SubscriptionToUnaryMethodException>(() => screen.Subscribe("demo.QuoteService", "GetQuote", "{}"));
                await Assert.ThrowsAsync<PlexusServiceDoNotProvideMethodException>(() => screen.CallUnary("demo.QuoteService", "NoSuchMethod", "{}", false));
            }
            // An app id missing from interop.json fails at client creation.
            await Assert.ThrowsAsync<PlexusAppIsNotFoundException>(() => _factory.CreateClient("demo.Unknown", UniqueId.Generate()));
        }

        [Fact]
        public void Fields_the_metadata_does_not_know_are_skipped_with_their_payload()
        {
            using (var stream = new MemoryStream())
            {
                var output = new CodedOutputStream(stream);
                // Field 3 is unknown to demo.Quote. It is written first, so the decoder has to
                // skip its whole payload before it reaches fields 1 and 2.
                output.WriteTag(3, WireFormat.WireType.LengthDelimited);
                output.WriteString("from a newer schema");
                output.Flush();
                var bytes = stream.ToArray().Concat(Quote("ABC")).ToArray();

                var quote = _registry.Encoder.DecodeMessage(bytes, "demo.Quote", false);

                Assert.Equal("ABC", (string)quote["symbol"]);
                Assert.Equal(101.5, (double)quote["price"]);
            }
        }

        private sealed class Directories : IInteropBrokerDirectoryProvider
        {
            public Directories()
            {
                // A GUID in N format keeps concurrent runs apart; creating MetadataDir also
                // creates WorkingDir.
                WorkingDir = Path.Combine(Path.GetTempPath(), "plexus-" + Guid.NewGuid().ToString("N"));
                MetadataDir = Path.Combine(WorkingDir, "metadata");
                Directory.CreateDirectory(MetadataDir);
            }

            /// <summary>
            /// Addresses, files and folders the tests do not use are all null.
            /// </summary>
            public string WebSocketServerAddressFile => null;
            public string WebSocketSecureServerAddressFile => null;
            public string NamedPipeServerAddressFile => null;
            public string WorkingDir { get; }
            public string MetadataDir { get; }
            public string SynapseMetadataDir => null;
            public string MetadataZipFile => null;
            public string BrokerProcessLockFile => null;
            public string LogDir => null;
        }
    }
}
