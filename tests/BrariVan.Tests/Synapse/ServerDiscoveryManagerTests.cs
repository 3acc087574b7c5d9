/*
 * Drives the discovery manager with the test class itself as its transport. _incoming plays
 * messages from other brokers, and every send or broadcast lands in _sent, where a null target
 * marks a broadcast. The constructor connects the manager before any test runs, so each test
 * starts with the local broker's announcements already queued. Dispose disconnects the manager
 * before tearing down the environment.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrariVan.Synapse.Environment.Sandbox;
using BrariVan.Synapse.Messaging.Server.Model;
using BrariVan.Synapse.Messaging.Server.RemoteDiscovery;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Threading;
using Xunit;

namespace BrariVan.Tests.Synapse
{
    /// <summary>
    /// The discovery manager between the local broker and the other brokers, over a transport the
    /// test plays the other brokers on.
    /// </summary>
    public class ServerDiscoveryManagerTests : IDisposable, IDiscoveryTransport
    {
        private readonly Subject<IDiscoveryMessage> _incoming = new Subject<IDiscoveryMessage>();
        /// <summary>
        /// BlockingCollection lets the test wait for sends that the manager may make on another
        /// thread.
        /// </summary>
        private readonly BlockingCollection<Tuple<Guid?, IDiscoveryMessage>> _sent = new BlockingCollection<Tuple<Guid?, IDiscoveryMessage>>();
        private readonly ServerTestEnvironment _environment = new ServerTestEnvironment(ServerHandshakeTests.Repository, ServerHandshakeTests.ServiceMap);
        private readonly RemoteBrokersMap _remoteBrokers = new RemoteBrokersMap();
        private readonly LocalBrokerMap _localBroker;
        private readonly DiscoveryManager _manager;

        public ServerDiscoveryManagerTests()
        {
            _localBroker = new LocalBrokerMap(_environment.IdentityProvider, new ApplicationControl());
            _manager = new DiscoveryManager(_localBroker, this, _remoteBrokers, () => new TimeoutManager(),
                                            new MetadataModel(_environment.MetadataSetProvider), new ApplicationControl());
            _manager.Connect().Wait();
        }

        public void Dispose()
        {
            _manager.Disconnect().Wait();
            _environment.Dispose();
        }

        Task<IObservable<IDiscoveryMessage>> IDiscoveryTransport.Subscribe() => Task.FromResult<IObservable<IDiscoveryMessage>>(_incoming);

        Task IDiscoveryTransport.Send(Guid remoteBrokerId, IDiscoveryMessage message)
        {
            _sent.Add(Tuple.Create<Guid?, IDiscoveryMessage>(remoteBrokerId, message));
            return Task.CompletedTask;
        }

        Task IDiscoveryTransport.Broadcast(IDiscoveryMessage message)
        {
            _sent.Add(Tuple.Create<Guid?, IDiscoveryMessage>(null, message));
            return Task.CompletedTask;
        }

        private Tuple<Guid?, IDiscoveryMessage> NextSent()
        {
            // Fails the test if nothing is sent within ten seconds, rather than blocking forever.
            Assert.True(_sent.TryTake(out var sent, TimeSpan.FromSeconds(10)));
            return sent;
        }

        /// <summary>
        /// Builds a message from another broker named other, with the given type and version and no
        /// connected apps.
        /// </summary>
        private static IDiscoveryMessage From(Guid broker, DiscoveryMessageType type, int version) =>
            new DiscoveryMessage(type, new RemoteBrokerInfo(broker, "other", new IApplicationInstanceReference[0], version));

        [Fact]
        public void The_local_broker_is_announced_then_updated_with_the_metadata_apps_it_can_start()
        {
            // The first send is a broadcast, with no target, announcing Connected with the local
            // broker's id.
            var connected = NextSent();
            Assert.Null(connected.Item1);
            Assert.Equal(DiscoveryMessageType.Connected, connected.Item2.MessageType);
            Assert.Equal(_environment.IdentityProvider.Id, connected.Item2.Data.BrokerId);

            var updated = NextSent();
            Assert.Equal(DiscoveryMessageType.Update, updated.Item2.MessageType);
            // Caller and Host are the apps named in the environment's metadata; they are sorted
            // because their order is not asserted.
            Assert.Equal(new[] { "Caller", "Host" }, updated.Item2.Data.ConnectedApps.Select(x => x.Application.Name.Name).OrderBy(x => x));
            Assert.True(updated.Item2.Data.Version > connected.Item2.Data.Version);
        }

        [Fact]
        public void A_broker_that_connects_is_kept_at_its_newest_version_and_dropped_when_it_disconnects()
        {
            var other = Guid.NewGuid();

            _incoming.OnNext(From(other, DiscoveryMessageType.Connected, 1));
            // This is checked right after OnNext, so the test relies on the manager handling each
            // incoming message before OnNext returns.
            Assert.True(_manager.RemoteBrokersMap.TryGetRemoteBroker(other, out _));
            // The consuming enumerable removes the queued broadcasts until it reaches the first
            // send addressed to a broker, which must be a Ping to the newcomer.
            var ping = _sent.GetConsumingEnumerable().First(x => x.Item1 != null);
            Assert.Equal(other, ping.Item1);
            Assert.Equal(DiscoveryMessageType.Ping, ping.Item2.MessageType);

            _incoming.OnNext(From(other, DiscoveryMessageType.Update, 3));
            // The Ping carries version 2, older than the Update's 3, so the stored version stays
            // 3.
            _incoming.OnNext(From(other, DiscoveryMessageType.Ping, 2));
            _manager.RemoteBrokersMap.TryGetRemoteBroker(other, out var info);
            Assert.Equal(3, info.Version);

            // Disconnected removes the broker, which leaves the map empty.
            _incoming.OnNext(From(other, DiscoveryMessageType.Disconnected, 3));
            Assert.Empty(_manager.RemoteBrokersMap.RemoteBrokers);
        }

        [Fact]
        public void Messages_of_the_local_broker_itself_are_ignored()
        {
            // A Connected message carrying the local broker's own id adds nothing to the remote
            // map.
            _incoming.OnNext(From(_environment.IdentityProvider.Id, DiscoveryMessageType.Connected, 1));

            Assert.Empty(_manager.RemoteBrokersMap.RemoteBrokers);
        }
    }
}
