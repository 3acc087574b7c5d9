/*
 * Exercises routing between two registered applications on one shared server. It covers discovery
 * of Host's Echo action, a request and response between the two, a streaming subscription with
 * data and completion, and the faults for an unreadable stream item and for a call the service map
 * does not allow. It also checks the framing of a byte-mode pipe connection. The constructor
 * registers Host and then Caller and keeps the instance references the environment reports, which
 * tests put into routes and compare against. Payloads are real Text messages built by WriteText
 * through the metadata dictionary and message writer. The server swaps request ids between the two
 * sides, so each side answers with the id on the envelope it received.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Serialization;
using BrariVan.Synapse.Serialization.Container;
using BrariVan.Synapse.Transport;
using Xunit;
using V1 = BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Tests.Synapse
{
    /// <summary>
    /// Two registered applications, Host (exports Echo) and Caller (imports it from Host), talking
    /// through the server.
    /// </summary>
    public class ServerMessagingTests : IDisposable
    {
        private readonly ServerTestEnvironment _environment = new ServerTestEnvironment(ServerHandshakeTests.Repository, ServerHandshakeTests.ServiceMap);
        private readonly ServerTestHost _host = new ServerTestHost();
        private readonly MessagingServer _server;
        private readonly ServerTestConnection _hostApp;
        private readonly IApplicationInstanceReference _hostInstance;
        private readonly ServerTestConnection _callerApp;
        private readonly IApplicationInstanceReference _callerInstance;

        public ServerMessagingTests()
        {
            // Heartbeats every 100 ms. The constructor relies on them to learn that Host has been
            // authenticated.
            _server = new MessagingServer(_host, new MessagingServerSettings(10000, 10000, 10000, 100), _environment, TaskScheduler.Default);
            _server.Start();
            _hostApp = ServerHandshakeTests.Register(_host, "Host", heartbeatRequired: true);
            // Connected is read in registration order. Host's event is taken before Caller
            // registers, so the second take is Caller's.
            Assert.True(_environment.Connected.TryTake(out var host, TimeSpan.FromSeconds(10)));
            _hostInstance = host.ApplicationInstanceReference;
            // The server routes to the host only once it has marked it authenticated, which may come
            // after its Ready; heartbeats go only to authenticated connections.
            Assert.Equal(V1.PayloadMessageType.HeartbeatMessageType, _hostApp.ReceiveAny().PayloadType);
            // Caller does not ask for heartbeats, so what it receives is only routed traffic and
            // replies.
            _callerApp = ServerHandshakeTests.Register(_host, "Caller");
            Assert.True(_environment.Connected.TryTake(out var caller, TimeSpan.FromSeconds(10)));
            _callerInstance = caller.ApplicationInstanceReference;
        }

        public void Dispose()
        {
            _server.Dispose();
            _environment.Dispose();
        }

        /// <summary>
        /// Echo and Text are rebuilt on every access, so no test shares or alters another test's
        /// instance.
        /// </summary>
        private static V1.ActionReferenceMessage Echo => new V1.ActionReferenceMessage("Demo.Apps", "Echo", 1);
        private static V1.MessageReferenceMessage Text => new V1.MessageReferenceMessage("Demo.Apps", "Text", 1);

        /// <summary>A Text message in the generic binary form, written by the project's message writer.</summary>
        private byte[] WriteText(IApplicationReference application, string value)
        {
            // The message is looked up in the newest metadata set for the given application, so
            // callers pass the sender's application.
            var dictionary = new MetadataDictionary(_environment.MetadataSetProvider.LatestMetadataSet);
            var message = dictionary.GetMessage(new MessageReference("Demo.Apps", new NameReference("Text", 1)), application);
            var container = MessageSerializationFactory.CreateDataContainer();
            // Text has exactly one field, Value, so Single picks it; a Text with more fields would
            // make Single throw.
            container.Add(DataTypes.StringField, (IStringField)message.Fields.Single(), value);
            using (var stream = new MemoryStream())
            {
                MessageSerializationFactory.CreateMessageWriter().Write(application, message, SerializationInfo.GenericBinary, stream, dictionary, container);
                // The whole stream becomes the byte array that tests send and compare byte for
                // byte.
                return stream.ToArray();
            }
        }

        [Fact]
        public void The_action_of_a_registered_application_is_discovered()
        {
            // Caller asks the server which local instances serve Echo, an action Caller imports.
            _callerApp.Send(new V1.DiscoverByActionRequestMessage { Action = Echo, Location = V1.DiscoveryLocation.Local }, Guid.NewGuid());

            var reply = _callerApp.Receive();

            Assert.Equal(V1.PayloadMessageType.DiscoveryResponseMessageType, reply.PayloadType);
            var candidate = reply.DeserializePayload<V1.DiscoveryResponseMessage>().Candidates.Single();
            Assert.Equal("Host", candidate.Application.Name);
            Assert.Equal("Echo", candidate.Action.Name);
            // The only instance is the Host connection registered in the constructor.
            Assert.Equal(new[] { _hostInstance.Instance }, candidate.Instances);
        }

        [Fact]
        public void A_client_invokes_another_clients_action_and_gets_its_response()
        {
            // The request is written as Caller, its sender.
            var request = WriteText(_callerInstance.Application, "ping");
            var requestId = Guid.NewGuid();
            // The route names Host's own instance from the constructor, so the server delivers to
            // that one connection.
            var route = new V1.RouteMessage
            {
                Application = new V1.ApplicationInstanceMessage(new V1.ApplicationReferenceMessage("Demo.Apps", "Host", 1), _hostInstance.Instance, null),
                ActionReference = Echo
            };

            _callerApp.Send(new V1.ActionInvocationRequestMessage(route, Text, request, null), requestId);

            var atHost = _hostApp.Receive();
            Assert.Equal(V1.PayloadMessageType.ActionInvocationRequestMessageType, atHost.PayloadType);
            var invocation = atHost.DeserializePayload<V1.ActionInvocationRequestMessage>();
            // The server passes the input bytes through unchanged and names Caller as the
            // originator.
            Assert.Equal(request, invocation.InputMessageData);
            Assert.Equal("Caller", invocation.Originator.ApplicationReference.Name);

            var response = WriteText(_hostInstance.Application, "pong");
            // Host answers with the id on the envelope it received, not Caller's requestId. The
            // server maps it back, which is why Caller sees its own requestId below.
            _hostApp.Send(new V1.ActionInvocationResponseMessage(Text, response), Converter(atHost));

            var atCaller = _callerApp.Receive();
            Assert.Equal(V1.PayloadMessageType.ActionInvocationResponseMessageType, atCaller.PayloadType);
            Assert.Equal(requestId, Converter(atCaller));
            Assert.Equal(response, atCaller.DeserializePayload<V1.ActionInvocationResponseMessage>().OutputMessageData);
        }

        [Fact]
        public void An_event_published_by_one_client_reaches_its_subscriber()
        {
            var requestId = Guid.NewGuid();
            // Ticks is the streaming action, so this route is sent in a StreamingRequestMessage.
            var route = new V1.RouteMessage
            {
                Application = new V1.ApplicationInstanceMessage(new V1.ApplicationReferenceMessage("Demo.Apps", "Host", 1), _hostInstance.Instance, null),
                ActionReference = new V1.ActionReferenceMessage("Demo.Apps", "Ticks", 1)
            };
            _callerApp.Send(new V1.StreamingRequestMessage(route, Text, WriteText(_callerInstance.Application, "subscribe"), null), requestId);

            var atHost = _hostApp.Receive();
            Assert.Equal(V1.PayloadMessageType.StreamingRequestMessageType, atHost.PayloadType);
            // The id on the relayed request identifies the stream at Host's end. Host uses it for
            // everything it sends, while Caller keeps using requestId.
            var streamId = Converter(atHost);
            _hostApp.Send(new V1.StreamingSubscriptionMessage(), streamId);

            // Each step is relayed to the other side in turn: subscription to Caller, ready to
            // Host, data to Caller, processed to Host, and complete to Caller.
            Assert.Equal(V1.PayloadMessageType.StreamingSubscriptionMessageType, _callerApp.Receive().PayloadType);
            _callerApp.Send(new V1.StreamingSubscriptionReadyMessage(), requestId);

            Assert.Equal(V1.PayloadMessageType.StreamingSubscriptionReadyMessageType, _hostApp.Receive().PayloadType);
            var tick = WriteText(_hostInstance.Application, "tick");
            _hostApp.Send(new V1.StreamingDataMessage(Text, tick), streamId);

            var data = _callerApp.Receive();
            Assert.Equal(V1.PayloadMessageType.StreamingDataMessageType, data.PayloadType);
            Assert.Equal(requestId, Converter(data));
            Assert.Equal(tick, data.DeserializePayload<V1.StreamingDataMessage>().OutputMessageData);
            _callerApp.Send(new V1.StreamingDataProcessedMessage(), requestId);

            Assert.Equal(V1.PayloadMessageType.StreamingDataProcessedMessageType, _hostApp.Receive().PayloadType);
            _hostApp.Send(new V1.StreamingCompleteMessage(), streamId);

            Assert.Equal(V1.PayloadMessageType.StreamingCompleteMessageType, _callerApp.Receive().PayloadType);
        }

        [Fact]
        public void A_stream_item_the_subscriber_cannot_read_ends_the_stream_with_a_fault_at_both_ends()
        {
            var requestId = Guid.NewGuid();
            var route = new V1.RouteMessage
            {
                Application = new V1.ApplicationInstanceMessage(new V1.ApplicationReferenceMessage("Demo.Apps", "Host", 1), _hostInstance.Instance, null),
                ActionReference = new V1.ActionReferenceMessage("Demo.Apps", "Ticks", 1)
            };
            _callerApp.Send(new V1.StreamingRequestMessage(route, Text, WriteText(_callerInstance.Application, "subscribe"), null), requestId);
            var streamId = Converter(_hostApp.Receive());
            _hostApp.Send(new V1.StreamingSubscriptionMessage(), streamId);
            // The relayed subscription is read and dropped to reach the data step.
            _callerApp.Receive();
            _callerApp.Send(new V1.StreamingSubscriptionReadyMessage(), requestId);
            // The relayed ready message is read and dropped as well.
            _hostApp.Receive();

            // Three bytes that are not a Text message produced by the writer. The server ends the
            // stream instead of relaying them.
            _hostApp.Send(new V1.StreamingDataMessage(Text, new byte[] { 0xFF, 0xFF, 0xFF }), streamId);

            // Caller gets a fault under its own request id.
            var atCaller = _callerApp.Receive();
            Assert.Equal(V1.PayloadMessageType.FaultMessageType, atCaller.PayloadType);
            Assert.Equal(requestId, Converter(atCaller));
            // The stream has already ended, so Host's next item is answered with a fault instead
            // of being relayed.
            _hostApp.Send(new V1.StreamingDataMessage(Text, WriteText(_hostInstance.Application, "tick")), streamId);
            Assert.Equal("Streaming flow failed, terminated by Synapse", _hostApp.Receive().DeserializePayload<V1.FaultMessage>().Reason);
        }

        [Fact]
        public void A_call_of_an_action_the_caller_does_not_import_is_refused_with_a_fault()
        {
            var requestId = Guid.NewGuid();
            // The route goes the other way, from Host to Caller's instance. The service map gives
            // Host no imports, so the server refuses the call.
            var route = new V1.RouteMessage
            {
                Application = new V1.ApplicationInstanceMessage(new V1.ApplicationReferenceMessage("Demo.Apps", "Caller", 1), _callerInstance.Instance, null),
                ActionReference = Echo
            };

            _hostApp.Send(new V1.ActionInvocationRequestMessage(route, Text, WriteText(_hostInstance.Application, "ping"), null), requestId);

            var reply = _hostApp.Receive();
            Assert.Equal(V1.PayloadMessageType.FaultMessageType, reply.PayloadType);
            Assert.Equal(requestId, Converter(reply));
            // The fault keeps the caller's request id, and only this part of its reason is
            // checked.
            Assert.Contains("is not used by", reply.DeserializePayload<V1.FaultMessage>().Reason);
        }

        [Fact]
        public void A_message_split_across_two_reads_of_a_byte_mode_connection_arrives_whole()
        {
            // The server's connection for a byte-mode client: each message is its length, then its bytes.
            byte[] Frame(string text) => BitConverter.GetBytes(text.Length).Concat(Encoding.ASCII.GetBytes(text)).ToArray();
            // The connection reads from serverIn, and clientOut writes into that same pipe through
            // its client handle. serverOut is only handed to the connection and never read here.
            // The using blocks dispose in reverse order, starting with the client end.
            using (var serverIn = new AnonymousPipeServerStream(PipeDirection.In))
            using (var serverOut = new AnonymousPipeServerStream(PipeDirection.Out))
            using (var connection = new ConnectionContextForByteMode(serverIn, serverOut))
            using (var clientOut = new AnonymousPipeClientStream(PipeDirection.Out, serverIn.ClientSafePipeHandle))
            {
                var received = new BlockingCollection<string>();
                // Each whole message the connection assembles is passed to the observer and queued
                // as text.
                connection.Start(Observer.Create<byte[]>(bytes => received.Add(Encoding.ASCII.GetString(bytes))));

                // The client's "Synapse" greeting, a whole message and the start of the next in one read.
                var second = Frame("second");
                // Frame prefixes the four length bytes from BitConverter, so Frame("first") is 4 +
                // 5 = 9 bytes and second is 4 + 6 = 10 bytes. This write carries the greeting
                // frame, the whole first frame and 3 of second's 4 length bytes.
                var first = Frame("Synapse").Concat(Frame("first")).Concat(second.Take(3)).ToArray();
                clientOut.Write(first, 0, first.Length);
                // The greeting is not passed to the observer, so the first thing received is
                // first. The partial length that follows must be held back rather than delivered.
                Assert.True(received.TryTake(out var text, TimeSpan.FromSeconds(10)));
                Assert.Equal("first", text);

                // Writes the remaining 7 bytes, the last length byte and six characters, which
                // completes second.
                clientOut.Write(second, 3, second.Length - 3);
                Assert.True(received.TryTake(out text, TimeSpan.FromSeconds(5)));
                Assert.Equal("second", text);
            }
        }

        /// <summary>
        /// Request ids travel in the envelope in the protocol's own form. The server's Converter
        /// turns them back into a Guid for comparison.
        /// </summary>
        private static Guid Converter(V1.EnvelopeMessage envelope) => BrariVan.Synapse.Messaging.Server.Protocol.V1.Converter.Convert(envelope.RequestId);
    }
}
