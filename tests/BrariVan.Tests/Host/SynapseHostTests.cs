/*
 * Builds the Synapse host's Autofac container with a command line the test controls and a
 * temporary metadata folder. It then checks that the environment the container produces can serve
 * a real SynapseClient over the in-test transport. The container supplies the environment and the
 * SynapseEventListener. The test waits until the listener's internal subject has a subscriber
 * before the client connects, then expects an AppConnected event that carries the client's
 * identity. Each test instance writes, and later deletes, a folder of its own.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Synapse;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Client.Internal;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Client.Serialization;
using BrariVan.Synapse.Messaging.Server;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Tests.Synapse;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Synapse.Host;
using Xunit;
using ClientActionHost = BrariVan.Synapse.Client.Internal.ActionHost;
using IEnvironment = BrariVan.Synapse.Environment.Environment.IEnvironment;

namespace BrariVan.Tests.Host
{
    /// <summary>The host's command line, pointing at a metadata folder of the test's own.</summary>
    internal sealed class HostTestArguments : ISynapseCommandLineArgumentProvider
    {
        /// <summary>
        /// MetadataDirectory is the only value that changes between instances; every other value is
        /// fixed.
        /// </summary>
        public HostTestArguments(string metadataDirectory)
        {
            MetadataDirectory = metadataDirectory;
        }

        public string SynapseEndpoint => "synapse-host-test";
        public string BrokerId => "6f1c1b7e-34a5-4f0e-9d1c-3c4b0a2d9e11";
        public bool EnableMultiMachineInterop => false;
        public string ToolbarVersion => "1.0";
        public string MetadataDirectory { get; }
    }

    public class SynapseHostTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        /// <summary>
        /// The GUID suffix gives each test instance a folder of its own, so tests that run at the
        /// same time don't share metadata files.
        /// </summary>
        private readonly string _metadataDirectory = Path.Combine(Path.GetTempPath(), "synapse-host-" + Guid.NewGuid().ToString("N"));
        private readonly IContainer _container;

        public SynapseHostTests()
        {
            // The host reads MetadataRepository.xml and ServiceMap.xml from MetadataDirectory, so
            // both files must exist before the container is built.
            Directory.CreateDirectory(_metadataDirectory);
            File.WriteAllText(Path.Combine(_metadataDirectory, "MetadataRepository.xml"), ServerHandshakeTests.Repository);
            File.WriteAllText(Path.Combine(_metadataDirectory, "ServiceMap.xml"), ServerHandshakeTests.ServiceMap);

            // The container SynapseHostApp.Run builds, with the command line given by the test.
            var builder = new ContainerBuilder();
            builder.RegisterModule(new FoundationAutofacModule_Standard(typeof(SynapseHostApp).Assembly));
            builder.RegisterModule(new FoundationAutofacModule_Framework());
            builder.RegisterModule<SynapseHostRegistration>();
            builder.RegisterInstance(new SynapseHostApp()).AsImplementedInterfaces();
            // Autofac resolves the most recent registration of a service, so this instance is the
            // one the host's components receive.
            builder.RegisterInstance(new HostTestArguments(_metadataDirectory)).As<ISynapseCommandLineArgumentProvider>();
            _container = builder.Build();
        }

        public void Dispose()
        {
            _container.Dispose();
            // Deletes the folder recursively; this runs after the container is disposed.
            Directory.Delete(_metadataDirectory, true);
        }

        [Fact]
        public async Task The_host_environment_serves_a_client_and_reports_its_connection_on_the_event_stream()
        {
            // SynapseServerRunner's server over the host's own environment, on the in-test
            // transport (its named-pipe transport needs message mode and PipeSecurity).
            var host = new ClientTestServerHost();
            var environment = _container.Resolve<Func<IEnvironment>>()();
            var listener = _container.Resolve<ISynapseEvents>();
            // The subscription is made before the client exists, so the AppConnected event is not
            // missed; Timeout makes the await fail rather than hang if the event never comes.
            var events = listener.GetEventStream()
                .FirstAsync(e => e.Type == EventType1.AppConnected).Timeout(Wait).ToTask();

            // The stream subscribes on the thread pool; the client connects once that subscription stands.
            var stream = (Subject<EventMessage1>)typeof(SynapseEventListener).GetField("_eventStream", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(listener);
            // Without this wait, the client could connect before the thread-pool subscription is
            // in place, the event would be missed, and the await would time out.
            Assert.True(SpinWait.SpinUntil(() => stream.HasObservers, Wait));

            // The server runs over the environment resolved above, on the in-test transport, with
            // the default task scheduler.
            using (var server = new MessagingServer(host, new MessagingServerSettings(30000, 30000, 120000, 1000), environment, TaskScheduler.Default))
            {
                server.Start();

                var serializer = new MessageSerializer();
                var messageTypeMapper = new MessageTypeMapper();
                using (var client = new SynapseClient(
                           new ClientIdentity(new BrariVan.Synapse.Client.ApplicationReference("Demo.Apps.Caller.1"), "instance-7"),
                           new ClientActionHost(null, new HostedActionFactory(serializer, messageTypeMapper)),
                           new ActionProxyFactory(serializer, messageTypeMapper),
                           new ActionTypeMapper(messageTypeMapper)))
                using (var timeout = new CancellationTokenSource(Wait))
                {
                    // Initialize connects through the same host the server listens on; the timeout
                    // token cancels it if the handshake stalls.
                    await client.Initialize(new MessagingConnectionFactory(host), timeout.Token);

                    var connected = await events;
                    // The identity passed to ClientIdentity reaches the event unchanged: the
                    // application id and the instance id.
                    Assert.Equal("Demo.Apps.Caller.1", connected.AppConnected.Connection.ApplicationId);
                    Assert.Equal("instance-7", connected.AppConnected.Connection.ApplicationInstanceId);
                }
            }

            // Disposed only after the server's using block has stopped the server.
            environment.Dispose();
        }
    }
}
