using System;
using System.Reactive;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Protocol.V1;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Transport;
using Xunit;
using Handshake = BrariVan.Synapse.Messaging.Handshake;
using V1 = BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Tests.Synapse
{
    public class ServerHandshakeTests : IDisposable
    {
        internal const string Repository =
            @"<MetadataRepository xmlns='BrariVan.Synapse.MetadataRepositorySchema'><NamespaceList>
                <Namespace FullName='Demo.Apps'>
                  <Actions>
                    <Action Name='Echo' Version='1'>
                      <InputMessage FullName='Demo.Apps.Text' Version='1' />
                      <OutputMessage FullName='Demo.Apps.Text' Version='1' />
                    </Action>
                    <Action Name='Ticks' Version='1'>
                      <InputMessage FullName='Demo.Apps.Text' Version='1' />
                      <OutputMessage FullName='Demo.Apps.Text' Version='1' />
                      <Attributes><StreamingActionAttribute /></Attributes>
                    </Action>
                  </Actions>
                  <Messages>
                    <Message Name='Text' Version='1'><StringField Name='Value' /></Message>
                  </Messages>
                </Namespace>
              </NamespaceList></MetadataRepository>";

        internal const string ServiceMap =
            @"<ServiceMap xmlns='BrariVan.Synapse.ServiceMapSchema'><ServiceMapEntries>
                <ServiceMapEntry>
                  <ApplicationReference FullName='Demo.Apps.Host' Version='1' />
                  <ExportedActions>
                    <ActionReference FullName='Demo.Apps.Echo' Version='1' />
                    <ActionReference FullName='Demo.Apps.Ticks' Version='1' />
                  </ExportedActions>
                </ServiceMapEntry>
                <ServiceMapEntry>
                  <ApplicationReference FullName='Demo.Apps.Caller' Version='1' />
                  <ImportedActions><ServiceActionEntry>
                    <ApplicationReference FullName='Demo.Apps.Host' Version='1' />
                    <Actions>
                      <ActionReference FullName='Demo.Apps.Echo' Version='1' />
                      <ActionReference FullName='Demo.Apps.Ticks' Version='1' />
                    </Actions>
                  </ServiceActionEntry></ImportedActions>
                </ServiceMapEntry>
              </ServiceMapEntries></ServiceMap>";

        private readonly ServerTestEnvironment _environment = new ServerTestEnvironment(Repository, ServiceMap);
        private readonly ServerTestHost _host = new ServerTestHost();
        private readonly MessagingServer _server;

        public ServerHandshakeTests()
        {
            _server = new MessagingServer(_host, new MessagingServerSettings(10000, 10000, 10000, 60000), _environment, TaskScheduler.Default);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            _environment.Dispose();
        }

        private static void CompleteHandshake(ServerTestConnection client, int version)
        {
            Assert.Equal(Handshake.HandshakePayloadType.ServerGreetingMessageType, client.ReceiveHandshake().PayloadType);
            client.SendHandshake(Handshake.HandshakePayloadType.ClientProtocolVersionMessageType,
                                 new Handshake.ClientProtocolVersionMessage { Version = version, SerializationType = Handshake.SerializationKind.Binary });
        }

        private static V1.EnvelopeMessage SendCredentials(ServerTestConnection client, string application, Guid requestId)
        {
            client.Send(new V1.CredentialMessage { Application = new V1.ApplicationReferenceMessage("Demo.Apps", application, 1), ApplicationInstanceId = "instance-1" }, requestId);
            return client.Receive();
        }

        [Fact]
        public void A_client_completes_the_handshake_and_registers_an_application_of_the_metadata()
        {
            Assert.Equal(CommunicationState.Opened, _host.State);
            var client = _host.Connect();

            CompleteHandshake(client, 1);
            Assert.Equal(Handshake.HandshakePayloadType.VersionAcceptedMessageType, client.ReceiveHandshake().PayloadType);

            var credentialId = Guid.NewGuid();
            var authenticated = SendCredentials(client, "Host", credentialId);
            Assert.Equal(V1.PayloadMessageType.AuthenticationSucceededMessageType, authenticated.PayloadType);
            Assert.Equal(credentialId, Converter.Convert(authenticated.RequestId));

            client.Send(new V1.ReadyMessage(), Guid.NewGuid());
            Assert.Equal(V1.PayloadMessageType.ReadyMessageType, client.Receive().PayloadType);

            Assert.True(_environment.Connected.TryTake(out var connected, TimeSpan.FromSeconds(10)));
            Assert.Equal("Host", connected.ApplicationInstanceReference.Application.Name.Name);
            Assert.Equal("instance-1", connected.ApplicationInstanceId);
            Assert.True(client.IsConnected);
        }
        [Fact]
        public void A_protocol_version_the_server_lacks_is_refused_and_the_connection_closed()
        {
            var client = _host.Connect();

            CompleteHandshake(client, 2);

            Assert.Equal(Handshake.HandshakePayloadType.VersionNotAcceptedMessageType, client.ReceiveHandshake().PayloadType);
            Assert.True(client.IsDisposed);
        }

        [Fact]
        public void An_application_the_metadata_does_not_name_is_refused_and_the_connection_closed()
        {
            var client = _host.Connect();
            CompleteHandshake(client, 1);
            client.ReceiveHandshake();

            var reply = SendCredentials(client, "Stranger", Guid.NewGuid());

            Assert.Equal(V1.PayloadMessageType.FaultMessageType, reply.PayloadType);
            Assert.Equal("Authentication failed: unknown application.", reply.DeserializePayload<V1.FaultMessage>().Reason);
            Assert.True(client.IsDisposed);
            Assert.Empty(_environment.Connected);
        }

        [Fact]
        public void A_client_that_disconnects_is_dropped_by_the_server()
        {
            var client = Register(_host, "Host");
            Assert.True(_environment.Connected.TryTake(out var connected, TimeSpan.FromSeconds(10)));

            client.Disconnect();

            Assert.True(_environment.Disconnected.TryTake(out var disconnected, TimeSpan.FromSeconds(10)));
            Assert.Equal(connected.ApplicationInstanceReference, disconnected.ApplicationInstanceReference);
            Assert.True(client.IsDisposed);
        }

        [Fact]
        public void A_first_message_that_is_not_a_protocol_version_ends_the_connection()
        {
            var client = _host.Connect();
            client.ReceiveHandshake();

            client.SendHandshake(Handshake.HandshakePayloadType.VersionAcceptedMessageType, new Handshake.VersionAcceptedMessage());

            Assert.True(client.IsDisposed);
        }

        [Fact]
        public void A_connection_created_twice_keeps_its_first_registration()
        {
            var transport = new ServerTestConnection(false);
            using (var manager = new ConnectionManager())
            {
                var dropped = 0;
                manager.SubscribeConnectionDrop(Observer.Create<IMessagingConnection>(_ => dropped++));
                manager.Create(transport);

                Assert.Throws<MessagingServerException>(() => manager.Create(transport));

                Assert.Equal(0, dropped);
                Assert.True(transport.IsConnected);
            }
        }

        /// <summary>Handshake, credentials and ready: the client is then an application of the server.</summary>
        internal static ServerTestConnection Register(ServerTestHost host, string application, bool heartbeatRequired = false)
        {
            var client = host.Connect(heartbeatRequired);
            CompleteHandshake(client, 1);
            Assert.Equal(Handshake.HandshakePayloadType.VersionAcceptedMessageType, client.ReceiveHandshake().PayloadType);
            Assert.Equal(V1.PayloadMessageType.AuthenticationSucceededMessageType, SendCredentials(client, application, Guid.NewGuid()).PayloadType);
            client.Send(new V1.ReadyMessage(), Guid.NewGuid());
            Assert.Equal(V1.PayloadMessageType.ReadyMessageType, client.Receive().PayloadType);
            return client;
        }
    }
}
