using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Messaging.Server;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar;
using BrariVan.Toolbar.DataAccess.Http.SynapseConfigurationService;
using BrariVan.Toolbar.DataAccess.SynapseConfigurationService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.Synapse;
using BrariVan.Toolbar.Synapse;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Synapse.Client.Consume;
using GarlaTro;
using GarlaTro.Magneto;
using Xunit;

namespace BrariVan.Tests.Synapse
{
    /// <summary>
    /// The Synapse host's side of the toolbar's services: what IHost1ActionHost offers, recording each call.
    /// </summary>
    public sealed class ToolbarTestHost : IHost1ActionHost
    {
        public BlockingCollection<string> Calls { get; } = new BlockingCollection<string>();
        public BlockingCollection<byte[]> MultiMachineRequests { get; } = new BlockingCollection<byte[]>();
        public ApplicationMapMessage1 Map { get; set; }

        public Task<VoidMessage1> HandleMultiMachineCall1(BlobMessage1 message, IInvocationContext invocationContext)
        {
            MultiMachineRequests.Add(message.Data);
            return Task.FromResult(VoidMessage1.Instance);
        }

        public Task<VoidMessage1> PrepareToShutdown1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            Calls.Add("host: prepare to shutdown");
            return Task.FromResult(VoidMessage1.Instance);
        }

        public Task<VoidMessage1> FlushEvents1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            Calls.Add("host: flush events");
            return Task.FromResult(VoidMessage1.Instance);
        }

        public IObservable<ApplicationMapMessage1> GetApplicationMapStream1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            return Observable.Return(Map).Concat(Observable.Never<ApplicationMapMessage1>());
        }

        public IObservable<EventMessage1> GetEventStream1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            return Observable.Never<EventMessage1>();
        }
    }

    /// <summary>An application that wants to hear of the toolbar's shutdown; it answers slowly.</summary>
    public sealed class ShutdownListener
    {
        private readonly BlockingCollection<string> _calls;

        public ShutdownListener(BlockingCollection<string> calls)
        {
            _calls = calls;
        }

        [Action("BrariVan.Toolbar.PrepareToShutdown.1")]
        public async Task<VoidMessage1> PrepareToShutdown1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            await Task.Delay(200);
            _calls.Add("listener: prepare to shutdown");
            return VoidMessage1.Instance;
        }
    }

    /// <summary>The toolbar's preference actions as its action host offers them, over a dictionary.</summary>
    public sealed class ToolbarTestPreferences
    {
        [Action("BrariVan.Toolbar.LoadFromPreferences.1")]
        public Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, IInvocationContext invocationContext)
        {
            return Task.FromResult(LoadPreferencesResponseMessage1.NewBuilder().SetData("stored under " + message.Key).Build());
        }
    }

    /// <summary>The toolbar's connection once SynapseConnection.Initialize has connected its generated client.</summary>
    internal sealed class ToolbarTestConnection : ISynapseConnection
    {
        public ToolbarTestConnection(ISynapseClient client)
        {
            Client = new Toolbar1Client(client);
        }

        public IToolbar1Client Client { get; }

        public IMissionControlForAmbassador1Client MagnetoClient => throw new SynapseNotInitializedException("not connected");
    }

    public class ToolbarSynapseTests : IDisposable
    {
        internal const string Repository =
            @"<MetadataRepository xmlns='BrariVan.Synapse.MetadataRepositorySchema'><NamespaceList>
                <Namespace FullName='BrariVan'>
                  <Messages>
                    <Message Name='Void' Version='1' />
                    <Message Name='Blob' Version='1'><BlobField Name='Data' /></Message>
                  </Messages>
                </Namespace>
                <Namespace FullName='BrariVan.Toolbar'>
                  <Actions>
                    <Action Name='FlushEvents' Version='1'>
                      <InputMessage FullName='BrariVan.Void' Version='1' /><OutputMessage FullName='BrariVan.Void' Version='1' />
                    </Action>
                    <Action Name='PrepareToShutdown' Version='1'>
                      <InputMessage FullName='BrariVan.Void' Version='1' /><OutputMessage FullName='BrariVan.Void' Version='1' />
                    </Action>
                    <Action Name='LoadFromPreferences' Version='1'>
                      <InputMessage FullName='BrariVan.Toolbar.LoadPreferencesRequest' Version='1' />
                      <OutputMessage FullName='BrariVan.Toolbar.LoadPreferencesResponse' Version='1' />
                    </Action>
                  </Actions>
                  <Messages>
                    <Message Name='LoadPreferencesRequest' Version='1'><StringField Name='Key' /></Message>
                    <Message Name='LoadPreferencesResponse' Version='1'><StringField Name='Data' /></Message>
                  </Messages>
                </Namespace>
                <Namespace FullName='BrariVan.Synapse'>
                  <Actions>
                    <Action Name='HandleMultiMachineCall' Version='1'>
                      <InputMessage FullName='BrariVan.Blob' Version='1' /><OutputMessage FullName='BrariVan.Void' Version='1' />
                    </Action>
                    <Action Name='GetApplicationMapStream' Version='1'>
                      <InputMessage FullName='BrariVan.Void' Version='1' /><OutputMessage FullName='BrariVan.Synapse.ApplicationMap' Version='1' />
                      <Attributes><StreamingActionAttribute /></Attributes>
                    </Action>
                    <Action Name='GetEventStream' Version='1'>
                      <InputMessage FullName='BrariVan.Void' Version='1' /><OutputMessage FullName='BrariVan.Synapse.Event' Version='1' />
                      <Attributes><StreamingActionAttribute /></Attributes>
                    </Action>
                  </Actions>
                  <Messages>
                    <Message Name='Event' Version='1' />
                    <Message Name='ApplicationMap' Version='1'>
                      <CollectionField Name='Items'><MessageField Name='Item'><MessageReference FullName='BrariVan.Synapse.ApplicationMapItem' Version='1' /></MessageField></CollectionField>
                    </Message>
                    <Message Name='ApplicationMapItem' Version='1'><StringField Name='SynapseComponentId' /><StringField Name='ApplicationKey' /></Message>
                  </Messages>
                </Namespace>
              </NamespaceList></MetadataRepository>";

        internal const string ServiceMap =
            @"<ServiceMap xmlns='BrariVan.Synapse.ServiceMapSchema'><ServiceMapEntries>
                <ServiceMapEntry>
                  <ApplicationReference FullName='BrariVan.Synapse.Host' Version='1' />
                  <ExportedActions>
                    <ActionReference FullName='BrariVan.Synapse.HandleMultiMachineCall' Version='1' />
                    <ActionReference FullName='BrariVan.Synapse.GetApplicationMapStream' Version='1' />
                    <ActionReference FullName='BrariVan.Synapse.GetEventStream' Version='1' />
                    <ActionReference FullName='BrariVan.Toolbar.FlushEvents' Version='1' />
                    <ActionReference FullName='BrariVan.Toolbar.PrepareToShutdown' Version='1' />
                  </ExportedActions>
                </ServiceMapEntry>
                <ServiceMapEntry>
                  <ApplicationReference FullName='Demo.Apps.Listener' Version='1' />
                  <ExportedActions><ActionReference FullName='BrariVan.Toolbar.PrepareToShutdown' Version='1' /></ExportedActions>
                </ServiceMapEntry>
                <ServiceMapEntry>
                  <ApplicationReference FullName='BrariVan.Toolbar' Version='1' />
                  <ExportedActions><ActionReference FullName='BrariVan.Toolbar.LoadFromPreferences' Version='1' /></ExportedActions>
                  <ImportedActions>
                    <ServiceActionEntry>
                      <ApplicationReference FullName='BrariVan.Synapse.Host' Version='1' />
                      <Actions>
                        <ActionReference FullName='BrariVan.Synapse.HandleMultiMachineCall' Version='1' />
                        <ActionReference FullName='BrariVan.Synapse.GetApplicationMapStream' Version='1' />
                        <ActionReference FullName='BrariVan.Toolbar.FlushEvents' Version='1' />
                        <ActionReference FullName='BrariVan.Toolbar.PrepareToShutdown' Version='1' />
                      </Actions>
                    </ServiceActionEntry>
                    <ServiceActionEntry>
                      <ApplicationReference FullName='Demo.Apps.Listener' Version='1' />
                      <Actions><ActionReference FullName='BrariVan.Toolbar.PrepareToShutdown' Version='1' /></Actions>
                    </ServiceActionEntry>
                  </ImportedActions>
                </ServiceMapEntry>
                <ServiceMapEntry>
                  <ApplicationReference FullName='GarlaTro.PreferencesService' Version='1' />
                  <ImportedActions><ServiceActionEntry>
                    <ApplicationReference FullName='BrariVan.Toolbar' Version='1' />
                    <Actions><ActionReference FullName='BrariVan.Toolbar.LoadFromPreferences' Version='1' /></Actions>
                  </ServiceActionEntry></ImportedActions>
                </ServiceMapEntry>
              </ServiceMapEntries></ServiceMap>";

        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        private readonly ServerTestEnvironment _environment = new ServerTestEnvironment(Repository, ServiceMap);
        private readonly ClientTestServerHost _host = new ClientTestServerHost();
        private readonly MessagingServer _server;
        private readonly ToolbarTestHost _synapseHost = new ToolbarTestHost();

        public ToolbarSynapseTests()
        {
            _server = new MessagingServer(_host, new MessagingServerSettings(10000, 10000, 10000, 60000), _environment, TaskScheduler.Default);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            _environment.Dispose();
        }

        private Task<ISynapseClient> Connect(string application, object actionHost) => ClientTestClients.Connect(_host, application, actionHost);

        [Fact]
        public async Task The_generated_preferences_client_loads_preferences_from_the_toolbar()
        {
            using (await Connect("BrariVan.Toolbar.1", new ToolbarTestPreferences()))
            using (var client = await Connect("GarlaTro.PreferencesService.1", null))
            {
                IPreferencesService1Client preferences = new PreferencesService1Client(client);

                var response = await preferences.Toolbar1.LoadFromPreferences1(LoadPreferencesRequestMessage1.NewBuilder().SetKey("layout").Build());

                Assert.Equal("stored under layout", response.Data);
            }
        }

        [Fact]
        public async Task Flush_events_reaches_the_synapse_host()
        {
            using (await Connect("BrariVan.Synapse.Host.1", _synapseHost))
            using (var toolbar = await Connect("BrariVan.Toolbar.1", null))
            {
                await new FlushEventsServiceConsumer(new ToolbarTestConnection(toolbar)).SendFlushEvents(CancellationToken.None);

                Assert.True(_synapseHost.Calls.TryTake(out var call, Wait));
                Assert.Equal("host: flush events", call);
            }
        }

        [Fact]
        public async Task Prepare_to_shutdown_reaches_every_listening_application_and_the_synapse_host_last()
        {
            using (await Connect("BrariVan.Synapse.Host.1", _synapseHost))
            using (await Connect("Demo.Apps.Listener.1", new ShutdownListener(_synapseHost.Calls)))
            using (var toolbar = await Connect("BrariVan.Toolbar.1", null))
            {
                await new PrepareToShutdownServiceConsumer(new ToolbarTestConnection(toolbar)).SendPrepareToShutdownToAllSubscribers(CancellationToken.None);

                Assert.Equal(new[] { "listener: prepare to shutdown", "host: prepare to shutdown" }, _synapseHost.Calls.Take(2).ToArray());
            }
        }

        [Fact]
        public async Task The_application_map_from_the_synapse_host_resolves_component_ids_to_application_keys()
        {
            _synapseHost.Map = ApplicationMapMessage1.NewBuilder()
                .SetItems(new[] { ApplicationMapItemMessage1.NewBuilder().SetSynapseComponentId("Demo.Apps.Chart.1").SetApplicationKey("chart").Build() })
                .Build();
            using (await Connect("BrariVan.Synapse.Host.1", _synapseHost))
            using (var toolbar = await Connect("BrariVan.Toolbar.1", null))
            {
                var first = new SynapseApplicationMapProvider(new ToolbarTestConnection(toolbar)).ApplicationMapUpdates.FirstAsync().ToTask();
                Assert.Same(first, await Task.WhenAny(first, Task.Delay(Wait)));
                var map = await first;

                Assert.True(map.TryGetApplicationKeyBySynapseComponentId("Demo.Apps.Chart.1", out var key));
                Assert.Equal("chart", key);
                Assert.False(map.TryGetApplicationKeyBySynapseComponentId("Demo.Apps.Other.1", out _));
            }
        }

        [Fact]
        public async Task A_multi_machine_request_reaches_the_synapse_host_with_its_bytes()
        {
            using (await Connect("BrariVan.Synapse.Host.1", _synapseHost))
            using (var toolbar = await Connect("BrariVan.Toolbar.1", null))
            {
                await new MultiMachineServiceConsumer(new ToolbarTestConnection(toolbar)).HandleMultiMachineCall(new byte[] { 1, 2, 3 });

                Assert.True(_synapseHost.MultiMachineRequests.TryTake(out var bytes, Wait));
                Assert.Equal(new byte[] { 1, 2, 3 }, bytes);
            }
        }

        [Fact]
        public async Task Metadata_that_could_not_be_written_is_asked_for_again_from_the_same_timestamp()
        {
            var asked = new List<DateTimeOffset?>();
            var server = new ToolbarUpdaterTests.Fake<ISynapseConfigurationServiceClient>().On("LoadSynapseConfiguration", args =>
            {
                asked.Add((DateTimeOffset?)args[0]);
                return Task.FromResult<ISynapseConfigurationDto>(new SynapseConfigurationDto(new[] { new SynapseConfigurationFileDto("Repository.xml", "<x/>") }, DateTimeOffset.UtcNow));
            });
            var disk = new ToolbarUpdaterTests.Fake<IFileSystem>().On("WriteAllText", _ => throw new IOException("There is not enough space on the disk"));
            var directories = new ToolbarUpdaterTests.Fake<IToolbarDirectoriesProvider>().Returns("SynapseMetadataDirectory", Path.GetTempPath());
            var loader = new SynapseConfigurationLoader(directories.Object, () => server.Object, () => disk.Object);

            await loader.Load();
            await loader.Load();

            Assert.Equal(new DateTimeOffset?[] { null, null }, asked);
        }
    }
}
