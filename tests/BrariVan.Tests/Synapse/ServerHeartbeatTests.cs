/*
 * Registers a Host application that asks for heartbeats with a server whose last setting is 200
 * ms. It checks that the server then sends heartbeats on its own to the idle client.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server;
using BrariVan.Synapse.Messaging.Server.Settings;
using Xunit;
using V1 = BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Tests.Synapse
{
    /// <summary>A server that sends heartbeats every 200 ms to an idle connection that asks for them.</summary>
    public class ServerHeartbeatTests : IDisposable
    {
        private readonly ServerTestEnvironment _environment = new ServerTestEnvironment(ServerHandshakeTests.Repository, ServerHandshakeTests.ServiceMap);
        private readonly ServerTestHost _host = new ServerTestHost();
        private readonly MessagingServer _server;

        public ServerHeartbeatTests()
        {
            // Only the last argument differs from the handshake tests: heartbeats every 200 ms.
            _server = new MessagingServer(_host, new MessagingServerSettings(10000, 10000, 10000, 200), _environment, TaskScheduler.Default);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            _environment.Dispose();
        }

        [Fact]
        public void An_idle_application_that_asks_for_heartbeats_gets_them()
        {
            var client = ServerHandshakeTests.Register(_host, "Host", heartbeatRequired: true);

            // ReceiveAny is used because Receive skips heartbeats. Two in a row show that they
            // repeat, and each read waits up to ten seconds.
            Assert.Equal(V1.PayloadMessageType.HeartbeatMessageType, client.ReceiveAny().PayloadType);
            Assert.Equal(V1.PayloadMessageType.HeartbeatMessageType, client.ReceiveAny().PayloadType);
        }
    }
}
