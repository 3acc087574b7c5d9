/*
 * Tests the Synapse client against a MessagingServer on an in-process transport host. It covers
 * handshake and registration, discovery of a hosted application's actions, request-response and
 * streaming invocations, faults and timeouts, and the client side of the handshake protocol. Each
 * test gets a started server from the constructor and connects one or two clients through
 * ClientTestClients.Connect, usually one hosting an action object and one calling; Dispose then
 * stops the server and after it the environment. Two private transports give tests control of the
 * wire: one drops writes once connected, the other plays fixed server frames and keeps what the
 * client writes.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Client.Internal;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Protocol.Internal;
using BrariVan.Synapse.Client.Serialization;
using BrariVan.Synapse.Messaging.Server;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Toolbar.Opus.Service.Core;
using Xunit;
using Handshake = BrariVan.Synapse.Messaging.Handshake;
using Model = BrariVan.Synapse.Model.References;

namespace BrariVan.Tests.Synapse
{
    /// <summary>
    /// The message type used by every action in these tests, with its one string field numbered 1.
    /// </summary>
    [Message("Demo.Apps.Text.1")]
    public sealed class ClientTextMessage
    {
        [MessageField("Value", 1)]
        public string Value { get; set; }
    }

    /// <summary>The action host object of the hosting application: its [Action] methods are what it offers.</summary>
    public sealed class ClientTestActions
    {
        /// <summary>
        /// The observer of the latest Ticks subscription. Publish and EndEvents call it directly,
        /// so they need a subscription first; the tests wait on Subscribed before calling them.
        /// </summary>
        private IObserver<ClientTextMessage> _subscriber;

        public ManualResetEventSlim Subscribed { get; } = new ManualResetEventSlim();

        [Action("Demo.Apps.Echo.1")]
        public Task<ClientTextMessage> Echo(ClientTextMessage message, IInvocationContext context)
        {
            // Appends the originator's application, so a response shows both the request text and
            // who sent it.
            return Task.FromResult(new ClientTextMessage { Value = message.Value + " from " + context.Originator.Application });
        }

        [Action("Demo.Apps.Ticks.1")]
        public IObservable<ClientTextMessage> Ticks(ClientTextMessage message, IInvocationContext context)
        {
            // Keeps the observer and signals Subscribed; the returned disposal does nothing, so
            // _subscriber stays set even after the caller unsubscribes.
            return Observable.Create<ClientTextMessage>(observer =>
            {
                _subscriber = observer;
                Subscribed.Set();
                return () => { };
            });
        }

        public void Publish(string value) => _subscriber.OnNext(new ClientTextMessage { Value = value });

        public void EndEvents() => _subscriber.OnCompleted();
    }

    /// <summary>
    /// Marks Echo on the interface, so ClientTestEchoMarkedTwice carries the same action both on
    /// the interface and on its method.
    /// </summary>
    public interface IClientTestEcho
    {
        [Action("Demo.Apps.Echo.1")]
        Task<ClientTextMessage> Echo(ClientTextMessage message, IInvocationContext context);
    }

    /// <summary>An action host that marks its action on the interface and on the implementing method.</summary>
    public sealed class ClientTestEchoMarkedTwice : IClientTestEcho
    {
        /// <summary>
        /// The same action id as the interface's; the suffix once in the response lets a test tell
        /// that this method answered.
        /// </summary>
        [Action("Demo.Apps.Echo.1")]
        public Task<ClientTextMessage> Echo(ClientTextMessage message, IInvocationContext context)
        {
            return Task.FromResult(new ClientTextMessage { Value = message.Value + " once" });
        }
    }

    public class ClientTests : IDisposable
    {
        /// <summary>
        /// The hosting application and its two actions, as callers name them.
        /// </summary>
        private static readonly ApplicationReference HostApp = new ApplicationReference("Demo.Apps.Host.1");
        private static readonly ActionReference Echo = new ActionReference("Demo.Apps.Echo.1");
        private static readonly ActionReference Ticks = new ActionReference("Demo.Apps.Ticks.1");
        /// <summary>
        /// The upper bound on every wait in these tests, so a hang fails the test instead of
        /// blocking the run.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        /// <summary>
        /// A server environment over the repository and service map of ServerHandshakeTests; its
        /// Connected collection reports each client instance that registers.
        /// </summary>
        private readonly ServerTestEnvironment _environment = new ServerTestEnvironment(ServerHandshakeTests.Repository, ServerHandshakeTests.ServiceMap);
        /// <summary>
        /// The in-process transport host shared by the server and every client these tests connect.
        /// </summary>
        private readonly ClientTestServerHost _host = new ClientTestServerHost();
        private readonly MessagingServer _server;
        private readonly ClientTestActions _actions = new ClientTestActions();

        public ClientTests()
        {
            // Started in the constructor, so every test begins with a running server; Dispose
            // stops it before disposing the environment.
            _server = new MessagingServer(_host, new MessagingServerSettings(10000, 10000, 10000, 60000), _environment, TaskScheduler.Default);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            _environment.Dispose();
        }

        /// <summary>
        /// Connects a client for the named application on the shared host, hosting the actions of
        /// actionHost; null offers no actions.
        /// </summary>
        private Task<ISynapseClient> Connect(string application, object actionHost) => ClientTestClients.Connect(_host, application, actionHost);

        [Fact]
        public async Task A_client_completes_the_handshake_and_registers_its_application()
        {
            using (var client = await Connect("Demo.Apps.Host.1", _actions))
            {
                // The environment must report the registration within Wait, and the first instance
                // of Host is expected to get the id instance-1.
                Assert.True(_environment.Connected.TryTake(out var connected, Wait));
                Assert.Equal("Host", connected.ApplicationInstanceReference.Application.Name.Name);
                Assert.Equal("instance-1", connected.ApplicationInstanceId);
                Assert.Equal(HostApp, client.ApplicationReference);
            }
        }

        [Fact]
        public async Task The_actions_of_a_registered_application_are_discovered()
        {
            using (await Connect("Demo.Apps.Host.1", _actions))
            using (var caller = await Connect("Demo.Apps.Caller.1", null))
            {
                // Queries by application, so both actions of Host come back.
                var found = await caller.Discover(DiscoveryQuery.ByApplication(HostApp));

                // Sorted before comparing, because the order discovery returns is not part of the
                // check.
                Assert.Equal(new[] { "Demo.Apps.Echo.1", "Demo.Apps.Ticks.1" },
                             found.Select(x => x.Action.Reference.ToString()).OrderBy(x => x));
                Assert.All(found, x => Assert.Equal(HostApp, x.Host.Application));
                // Ticks, which returns an observable, comes back as a streaming proxy.
                Assert.IsAssignableFrom<IStreamingActionProxy>(found.Single(x => x.Action.Reference == Ticks));
            }
        }

        [Fact]
        public async Task A_client_invokes_the_action_of_another_and_gets_its_response()
        {
            using (await Connect("Demo.Apps.Host.1", _actions))
            using (var caller = await Connect("Demo.Apps.Caller.1", null))
            {
                // Targets Host by application reference alone, with Wait as the call timeout.
                var proxy = caller.CreateActionProxy<ClientTextMessage, ClientTextMessage>(new ApplicationInstanceReference(HostApp), Echo, Wait);

                var response = await proxy.Invoke(new ClientTextMessage { Value = "ping" });

                // The originator's application formats the same way as a fresh
                // ApplicationReference for Demo.Apps.Caller.1.
                Assert.Equal("ping from " + new ApplicationReference("Demo.Apps.Caller.1"), response.Value);
            }
        }

        [Fact]
        public async Task An_action_marked_on_its_interface_and_on_its_implementation_is_hosted_once()
        {
            // The host object carries Echo on both its interface and its method.
            using (await Connect("Demo.Apps.Host.1", new ClientTestEchoMarkedTwice()))
            using (var caller = await Connect("Demo.Apps.Caller.1", null))
            {
                var proxy = caller.CreateActionProxy<ClientTextMessage, ClientTextMessage>(new ApplicationInstanceReference(HostApp), Echo, Wait);

                var response = await proxy.Invoke(new ClientTextMessage { Value = "ping" });

                // The call succeeding with this method's answer is what the test takes as the
                // action being hosted once.
                Assert.Equal("ping once", response.Value);
            }
        }

        [Fact]
        public async Task Events_published_by_one_client_reach_the_subscriber_in_another()
        {
            using (await Connect("Demo.Apps.Host.1", _actions))
            using (var caller = await Connect("Demo.Apps.Caller.1", null))
            {
                var proxy = caller.CreateStreamingActionProxy<ClientTextMessage, ClientTextMessage>(new ApplicationInstanceReference(HostApp), Ticks);
                // Values arrive on a client thread; the blocking collection lets the test wait for
                // each one with a timeout.
                var received = new BlockingCollection<string>();
                var completed = new TaskCompletionSource<bool>();

                using (proxy.Invoke(new ClientTextMessage { Value = "subscribe" })
                            .Subscribe(x => received.Add(x.Value), e => completed.TrySetException(e), () => completed.TrySetResult(true)))
                {
                    // Publish finds no observer until the host's observable has been subscribed,
                    // so the test waits for that first.
                    Assert.True(_actions.Subscribed.Wait(Wait));
                    _actions.Publish("first");
                    _actions.Publish("second");
                    _actions.EndEvents();

                    // Both values must arrive in publishing order, and completion must then follow
                    // EndEvents.
                    Assert.True(received.TryTake(out var first, Wait));
                    Assert.True(received.TryTake(out var second, Wait));
                    Assert.Equal(new[] { "first", "second" }, new[] { first, second });
                    // Bounds the wait for the end of the stream: the completion task must finish
                    // before the delay does.
                    Assert.Same(completed.Task, await Task.WhenAny(completed.Task, Task.Delay(Wait)));
                }
            }
        }

        /// <summary>
        /// The subscriber blocks inside its handler on the first value, and the caller client then
        /// goes away while the host still has two values to publish. Once the handler is released,
        /// the publishing task must finish within Wait.
        /// </summary>
        [Fact]
        public async Task A_publisher_held_back_by_a_subscriber_that_goes_away_is_not_blocked_for_good()
        {
            using (await Connect("Demo.Apps.Host.1", _actions))
            {
                var received = new BlockingCollection<string>();
                var leave = new ManualResetEventSlim();
                Task publishing;

                using (var caller = await Connect("Demo.Apps.Caller.1", null))
                {
                    var proxy = caller.CreateStreamingActionProxy<ClientTextMessage, ClientTextMessage>(new ApplicationInstanceReference(HostApp), Ticks);
                    // The handler blocks on leave after taking a value, so the first value holds
                    // up delivery of the rest.
                    proxy.Invoke(new ClientTextMessage { Value = "subscribe" }).Subscribe(x =>
                    {
                        received.Add(x.Value);
                        leave.Wait();
                    });
                    Assert.True(_actions.Subscribed.Wait(Wait));

                    // Publishing runs on its own task, because the calls may block while the
                    // subscriber is held.
                    publishing = Task.Run(() =>
                    {
                        _actions.Publish("first");
                        _actions.Publish("second");
                        _actions.Publish("third");
                    });
                    // The caller is disposed only after the first value is inside the handler, so
                    // it leaves while blocked.
                    Assert.True(received.TryTake(out _, Wait));
                }

                // Released after the caller is gone; the publisher must now be able to finish.
                leave.Set();
                Assert.True(publishing.Wait(Wait), "the publisher is blocked");
            }
        }

        [Fact]
        public async Task Discovery_gives_the_service_as_instance_zero_and_each_running_instance_by_its_number()
        {
            using (await Connect("Demo.Apps.Host.1", _actions))
            using (var caller = await Connect("Demo.Apps.Caller.1", null))
            {
                // Service mode reports the action once for the application, as instance 0;
                // ServiceInstances reports the running host by its instance number, which is not
                // 0.
                var service = await caller.Discover(DiscoveryQuery.ByAction(Echo), DiscoveryMode.Service);
                var instances = await caller.Discover(DiscoveryQuery.ByAction(Echo), DiscoveryMode.ServiceInstances);

                Assert.Equal(0, Assert.Single(service).Host.Instance);
                Assert.NotEqual(0, Assert.Single(instances).Host.Instance);
            }
        }

        [Fact]
        public async Task A_fault_in_the_hosting_client_reaches_the_caller_as_a_messaging_exception()
        {
            // The host registers with no action object, so nothing on its side handles Echo; the
            // caller is expected to get a MessagingException wrapping a remote InternalError.
            using (await Connect("Demo.Apps.Host.1", null))
            using (var caller = await Connect("Demo.Apps.Caller.1", null))
            {
                var proxy = caller.CreateActionProxy<ClientTextMessage, ClientTextMessage>(new ApplicationInstanceReference(HostApp), Echo, Wait);

                var error = await Assert.ThrowsAsync<MessagingException>(() => proxy.Invoke(new ClientTextMessage { Value = "ping" }));

                var remote = Assert.IsType<RemoteProtocolException>(error.InnerException);
                Assert.Equal(RemoteFaultType.InternalError, remote.RemoteFaultType);
            }
        }

        [Fact]
        public async Task An_Opus_discovery_the_server_never_answers_ends_in_a_timeout()
        {
            // Connects normally, then drops every write, so the discovery request never reaches
            // the server.
            var server = new SilencedAfterConnecting(_host);
            // Built over the silenced transport with Wait and 300 ms; the discovery must end
            // within Wait and with a TimeoutException.
            var facade = new MessagingFacade(server, Wait, TimeSpan.FromMilliseconds(300));

            var discovery = facade.Discover(new Model.ActionReference("Demo.Apps", new Model.NameReference("Echo", 1)),
                                            new Model.ApplicationReference("Demo.Apps", new Model.NameReference("Caller", 1)));

            // WhenAny bounds the wait first, so a hang fails here rather than in the await below.
            Assert.Same(discovery, await Task.WhenAny(discovery, Task.Delay(Wait)));
            await Assert.ThrowsAsync<TimeoutException>(() => discovery);
        }

        [Fact]
        public async Task The_handshake_fails_when_the_server_does_not_open_with_Synapse()
        {
            // The server's first frame should be the init text Synapse; Hello must make the
            // handshake fail before the client writes anything.
            var channel = new ScriptedChannel(Encoding.ASCII.GetBytes("Hello"));

            await Assert.ThrowsAsync<ProtocolException>(() => new HandshakeHandler(new ProtocolSerializer()).PerformHandshake(channel, CancellationToken.None));
            Assert.Empty(channel.Written);
        }

        [Fact]
        public async Task The_handshake_fails_when_the_server_does_not_accept_the_protocol_version()
        {
            var serializer = new ProtocolSerializer();
            // A handshake envelope of the given type with an empty payload.
            byte[] Envelope(Handshake.HandshakePayloadType type) => serializer.Serialize(new Handshake.EnvelopeMessage { PayloadType = type, PayloadData = new byte[0] });
            // The server script: the init text, a greeting, then a refusal of the offered version.
            var channel = new ScriptedChannel(Encoding.ASCII.GetBytes("Synapse"),
                                              Envelope(Handshake.HandshakePayloadType.ServerGreetingMessageType),
                                              Envelope(Handshake.HandshakePayloadType.VersionNotAcceptedMessageType));

            await Assert.ThrowsAsync<ProtocolException>(() => new HandshakeHandler(serializer).PerformHandshake(channel, CancellationToken.None));

            // The client echoed the init text and offered version 1 with binary serialization.
            Assert.Equal("Synapse", Encoding.ASCII.GetString(channel.Written[0]));
            // The second frame is the offer: an envelope whose payload is itself a serialized
            // version message.
            var offer = serializer.Deserialize<Handshake.EnvelopeMessage>(channel.Written[1]);
            Assert.Equal(Handshake.HandshakePayloadType.ClientProtocolVersionMessageType, offer.PayloadType);
            var version = serializer.Deserialize<Handshake.ClientProtocolVersionMessage>(offer.PayloadData);
            Assert.Equal(1, version.Version);
            Assert.Equal(Handshake.SerializationKind.Binary, version.SerializationType);
        }

        /// <summary>Connects to the test server, then drops what the client writes, as a server that stops answering.</summary>
        private sealed class SilencedAfterConnecting : ITransportChannelFactory, IMessagingConnectionFactory, ITransportChannel
        {
            private readonly ClientTestServerHost _host;
            private ITransportChannel _channel;
            /// <summary>
            /// Set on the connecting thread and read on whichever thread writes.
            /// </summary>
            private volatile bool _silenced;

            public SilencedAfterConnecting(ClientTestServerHost host) => _host = host;

            /// <summary>
            /// Lets the real MessagingConnectionFactory connect over this object, so handshake and
            /// registration go through, and only then turns silencing on.
            /// </summary>
            public async Task<IMessagingConnection> Create(ClientIdentity clientIdentity, IActionHost actionHost, CancellationToken cancellationToken)
            {
                var connection = await new MessagingConnectionFactory(this).Create(clientIdentity, actionHost, cancellationToken);
                _silenced = true;
                return connection;
            }

            /// <summary>
            /// Opens a real channel to the host but returns this wrapper, so every client write
            /// passes through WriteMessage below.
            /// </summary>
            public async Task<ITransportChannel> Create(CancellationToken cancellationToken)
            {
                _channel = await _host.Create(cancellationToken);
                return this;
            }

            public IObservable<ITransportChannel> Disconnected => _channel.Disconnected;
            public Task<byte[]> ReadMessage(CancellationToken cancellationToken) => _channel.ReadMessage(cancellationToken);
            /// <summary>
            /// Once silenced, a write completes without sending anything; reads still pass through.
            /// </summary>
            public Task WriteMessage(byte[] message, CancellationToken cancellationToken) => _silenced ? Task.FromResult(0) : _channel.WriteMessage(message, cancellationToken);
            public void Dispose() => _channel.Dispose();
            public Task DisposeAsync() => _channel.DisposeAsync();
        }

        /// <summary>A transport whose server side answers with the given frames, in order.</summary>
        private sealed class ScriptedChannel : ITransportChannel
        {
            /// <summary>
            /// Server frames, handed out one per read, in order.
            /// </summary>
            private readonly ConcurrentQueue<byte[]> _replies;

            public ScriptedChannel(params byte[][] replies)
            {
                _replies = new ConcurrentQueue<byte[]>(replies);
            }

            public System.Collections.Generic.List<byte[]> Written { get; } = new System.Collections.Generic.List<byte[]>();
            /// <summary>
            /// Never fires, so the client sees no disconnect.
            /// </summary>
            public IObservable<ITransportChannel> Disconnected => Observable.Never<ITransportChannel>();

            public Task<byte[]> ReadMessage(CancellationToken cancellationToken)
            {
                // A read past the end of the script fails the test instead of waiting.
                Assert.True(_replies.TryDequeue(out var reply), "the client read more than the server sent");
                return Task.FromResult(reply);
            }

            public Task WriteMessage(byte[] message, CancellationToken cancellationToken)
            {
                Written.Add(message);
                return Task.FromResult(0);
            }

            public void Dispose() { }
            public Task DisposeAsync() => Task.FromResult(0);
        }
    }
}
