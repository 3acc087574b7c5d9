using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server;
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
                  <ExportedActions><ActionReference FullName='Demo.Apps.Echo' Version='1' /></ExportedActions>
                </ServiceMapEntry>
                <ServiceMapEntry>
                  <ApplicationReference FullName='Demo.Apps.Caller' Version='1' />
                  <ImportedActions><ServiceActionEntry>
                    <ApplicationReference FullName='Demo.Apps.Host' Version='1' />
                    <Actions><ActionReference FullName='Demo.Apps.Echo' Version='1' /></Actions>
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
    }
}
