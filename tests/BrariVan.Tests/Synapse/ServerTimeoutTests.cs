using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Messaging.Server.Utility;
using Xunit;
using Handshake = BrariVan.Synapse.Messaging.Handshake;

namespace BrariVan.Tests.Synapse
{
    /// <summary>A server whose handshake gives a client six seconds (room for a slow test machine, inside the test transport's ten) and whose authentication gives it three.</summary>
    public class ServerTimeoutTests : IDisposable
    {
        private readonly ServerTestEnvironment _environment = new ServerTestEnvironment(ServerHandshakeTests.Repository, ServerHandshakeTests.ServiceMap);
        private readonly ServerTestHost _host = new ServerTestHost();
        private readonly MessagingServer _server;

        public ServerTimeoutTests()
        {
            _server = new MessagingServer(_host, new MessagingServerSettings(6000, 3000, 10000, 60000), _environment, TaskScheduler.Default);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            _environment.Dispose();
        }

        [Fact]
        public async Task A_tracked_task_that_failed_before_it_was_registered_is_not_awaited_again()
        {
            using (TaskHelper.EnableThreadPoolTaskTracking())
            {
                var failed = new InvalidOperationException("failed at once").ToFaultedTask<bool>();
                // Registered from a task on the inline scheduler, the completion handler runs before the call returns.
                Task.Factory.StartNew(() => TaskHelper.RegisterRunningThreadPoolTask(failed), CancellationToken.None, TaskCreationOptions.None, new Magneto.WhatsNewProviderBridgeTests.InlineScheduler()).Wait();

                await TaskHelper.WhenAllThreadPoolTasks();
            }
        }

        [Fact]
        public async Task A_tracked_work_item_canceled_by_its_token_ends_canceled()
        {
            using (TaskHelper.EnableThreadPoolTaskTracking())
            {
                await Assert.ThrowsAsync<TaskCanceledException>(() => TaskHelper.ScheduleOnThreadPool(() => true, new CancellationToken(true)));
            }
        }

        [Fact]
        public void A_client_that_does_not_answer_the_greeting_is_told_and_closed()
        {
            var client = _host.Connect();
            Assert.Equal(Handshake.HandshakePayloadType.ServerGreetingMessageType, client.ReceiveHandshake().PayloadType);

            var faulted = client.ReceiveHandshake();

            Assert.Equal(Handshake.HandshakePayloadType.ServerFaultedMessageType, faulted.PayloadType);
            Assert.True(client.IsDisposed);
        }

        [Fact]
        public void A_client_that_does_not_sign_in_after_the_handshake_is_closed()
        {
            var client = _host.Connect();
            client.ReceiveHandshake();
            client.SendHandshake(Handshake.HandshakePayloadType.ClientProtocolVersionMessageType,
                                 new Handshake.ClientProtocolVersionMessage { Version = 1, SerializationType = Handshake.SerializationKind.Binary });
            Assert.Equal(Handshake.HandshakePayloadType.VersionAcceptedMessageType, client.ReceiveHandshake().PayloadType);

            Assert.True(client.IsDisposed);
            Assert.Empty(_environment.Connected);
        }
    }
}
