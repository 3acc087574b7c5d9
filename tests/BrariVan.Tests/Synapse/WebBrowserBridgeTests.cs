using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Messaging.Server;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.WebBrowser;
using BrariVan.Synapse.WebBrowser.Internal;
using BrariVan.Synapse.WebBrowser.Internal.JsonSerialization;
using BrariVan.Synapse.WebBrowser.Transport;
using BrariVan.Synapse.WebBrowser.Transport.EventSource;
using BrariVan.Synapse.WebBrowser.Transport.Message;
using BrariVan.Toolbar.WebBrowsers.Chromium.Host.Synapse.Handler;
using Newtonsoft.Json.Linq;
using Xilium.CefGlue;
using Xunit;

namespace BrariVan.Tests.Synapse
{
    /// <summary>What the bridge sends to the page, in order.</summary>
    internal sealed class PageOutbox : IOutboxTransport
    {
        public BlockingCollection<IResponseMessage> Sent { get; } = new BlockingCollection<IResponseMessage>();

        public Task SendAsync(IResponseMessage message)
        {
            Sent.Add(message);
            return Task.FromResult(0);
        }

        /// <summary>The JSON of the next message of the given kind (sent escaped for a script's string literal).</summary>
        public JToken NextJson<T>() where T : IResponseMessage
        {
            return JToken.Parse((string)JToken.Parse("\"" + Next<T>().Payload + "\""));
        }

        /// <summary>The next message of the given kind, skipping the others.</summary>
        public T Next<T>() where T : IResponseMessage
        {
            while (Sent.TryTake(out var message, TimeSpan.FromSeconds(20)))
            {
                if (message is T found)
                {
                    return found;
                }
            }

            throw new TimeoutException("The bridge sent no " + typeof(T).Name);
        }
    }

    public class WebBrowserBridgeTests : IDisposable
    {
        private readonly ServerTestEnvironment _environment = new ServerTestEnvironment(ServerHandshakeTests.Repository, ServerHandshakeTests.ServiceMap);
        private readonly ClientTestServerHost _host = new ClientTestServerHost();
        private readonly MessagingServer _server;
        private readonly PageOutbox _outbox = new PageOutbox();
        private readonly SynapseJsMetadataService _metadata;
        private readonly SynapseJsContext _context;

        public WebBrowserBridgeTests()
        {
            _server = new MessagingServer(_host, new MessagingServerSettings(10000, 10000, 10000, 60000), _environment, TaskScheduler.Default);
            _server.Start();

            // What SynapseJsContextFactory.Create assembles, connecting over the in-memory transport.
            var options = new SynapseJsOptions("unused", _environment.MetadataDirectory, () => Task.FromResult("page-1"));
            _metadata = new SynapseJsMetadataService(options.MetadataDirectory, options.DefaultActionTimeout);
            var translator = new SynapseJsMessageTranslator(_metadata);
            var serializer = new SynapseJsonSerializer();
            var invoker = new SynapseJsHostedActionInvoker(_outbox, serializer, translator);
            var connections = new SynapseJsConnectionFactory(new MessagingConnectionFactory(_host), translator,
                new SynapseJsActionHostFactory(_metadata, invoker), _metadata, options);
            _context = new SynapseJsContext(_outbox, serializer, _metadata, connections, invoker);
        }

        public void Dispose()
        {
            _context.Dispose();
            _metadata.Dispose();
            _server.Dispose();
            _environment.Dispose();
        }

        /// <summary>Configures the page's context as the application, up to that request's completion; gives the services sent for its proxies.</summary>
        private JArray Configure(string application)
        {
            _context.Configure(@"{ requestId: 'configure', contextId: 'page', application: { name: '" + application + "', version: 1 } }");
            var services = (JArray)_outbox.NextJson<GenerateProxiesMessage>();
            Assert.Equal("configure", (string)_outbox.NextJson<OnNextNotificationMessage>()["guid"]);
            Assert.Equal("configure", (string)_outbox.NextJson<OnCompleteNotificationMessage>()["guid"]);
            return services;
        }

        [Fact]
        public async Task A_page_request_in_JSON_becomes_a_Synapse_call_and_its_answer_comes_back_in_JSON()
        {
            using (await ClientTestClients.Connect(_host, "Demo.Apps.Host.1", new ClientTestActions()))
            {
                Configure("Demo.Apps.Caller");

                _context.Invoke(@"{ requestId: 'r1', application: { name: 'Demo.Apps.Host', version: 1 },
                                    action: { name: 'Demo.Apps.Echo', version: 1 }, data: { value: 'ping' } }");

                var answer = _outbox.NextJson<OnNextNotificationMessage>();
                Assert.Equal("r1", (string)answer["guid"]);
                Assert.Equal("ping from Demo.Apps.Caller.1", (string)answer["value"]["value"]);
                Assert.Equal("r1", (string)_outbox.NextJson<OnCompleteNotificationMessage>()["guid"]);
            }
        }

        [Fact]
        public async Task An_offline_discovery_from_the_page_gives_only_the_service_entries_not_the_running_instances()
        {
            using (await ClientTestClients.Connect(_host, "Demo.Apps.Host.1", new ClientTestActions()))
            {
                Configure("Demo.Apps.Caller");

                _context.Discover(@"{ requestId: 'd1', query: { application: { name: 'Demo.Apps.Host', version: 1 }, mode: 'offline' } }");

                var found = (JArray)_outbox.NextJson<OnNextNotificationMessage>()["value"];
                Assert.NotEmpty(found);
                Assert.All(found, x => Assert.Equal(0, (int)x["instance"]));
            }
        }

        [Fact]
        public async Task A_discovery_filtered_by_a_broker_drops_the_entries_that_name_no_broker()
        {
            using (await ClientTestClients.Connect(_host, "Demo.Apps.Host.1", new ClientTestActions()))
            {
                Configure("Demo.Apps.Caller");

                _context.Discover(@"{ requestId: 'd2', query: { application: { name: 'Demo.Apps.Host', version: 1 },
                                      broker: '" + Guid.NewGuid() + @"', mode: 'offline' } }");

                Assert.Empty((JArray)_outbox.NextJson<OnNextNotificationMessage>()["value"]);
            }
        }

        [Fact]
        public async Task A_fault_of_the_called_application_reaches_the_page_as_an_error_of_that_request()
        {
            using (await ClientTestClients.Connect(_host, "Demo.Apps.Host.1", null))
            {
                Configure("Demo.Apps.Caller");

                _context.Invoke(@"{ requestId: 'r2', application: { name: 'Demo.Apps.Host', version: 1 },
                                    action: { name: 'Demo.Apps.Echo', version: 1 }, data: { value: 'ping' } }");

                Assert.Equal("r2", (string)_outbox.NextJson<OnErrorNotificationMessage>()["guid"]);
            }
        }

        [Fact]
        public async Task A_request_that_lacks_a_field_without_a_default_is_refused_before_the_call()
        {
            var actions = new ClientTestActions();
            using (await ClientTestClients.Connect(_host, "Demo.Apps.Host.1", actions))
            {
                Configure("Demo.Apps.Caller");

                _context.Invoke(@"{ requestId: 'r3', application: { name: 'Demo.Apps.Host', version: 1 },
                                    action: { name: 'Demo.Apps.Echo', version: 1 }, data: { } }");

                var error = _outbox.NextJson<OnErrorNotificationMessage>();
                Assert.Equal("r3", (string)error["guid"]);
                Assert.StartsWith("Failed to convert message 'Demo.Apps.Text", (string)error["message"]);
                Assert.Contains("Field was not provided", (string)error["stack"]);
            }
        }

        [Fact]
        public void The_page_event_stream_stays_open_and_carries_a_message_larger_than_one_read_whole()
        {
            var stream = new SynapseOutHandler(() => { });
            // The bridge may send before the browser's first read of the stream.
            var sent = stream.SendAsync(new OnNextNotificationMessage("page", new string('x', 100)));

            // The browser reads through a buffer of the size it offers, as often as data comes.
            var readResponse = typeof(SynapseOutHandler).GetMethod("ReadResponse", BindingFlags.Instance | BindingFlags.NonPublic);
            var received = new MemoryStream();
            object[] args;
            do
            {
                var buffer = new byte[32];
                args = new object[] { new MemoryStream(buffer), buffer.Length, 0, new CefCallback() };
                Assert.True((bool)readResponse.Invoke(stream, args));
                received.Write(buffer, 0, (int)args[2]);
            }
            while ((int)args[2] > 0);

            Assert.True(sent.IsCompleted);
            Assert.Equal("event: onNext\ndata: {\"ContextId\":\"page\",\"Payload\":\"" + new string('x', 100) + "\"}\n\n",
                         Encoding.UTF8.GetString(received.ToArray()));
        }

        [Fact]
        public void A_message_still_queued_when_the_page_event_stream_closes_is_cancelled()
        {
            var stream = new SynapseOutHandler(() => { });
            var sent = stream.SendAsync(new OnNextNotificationMessage("page", "tick"));

            stream.Dispose();

            Assert.True(sent.IsCanceled);
        }

        [Fact]
        public void The_configured_page_gets_proxies_for_the_services_its_application_imports()
        {
            var services = Configure("Demo.Apps.Caller");

            Assert.Equal(new[] { "Demo.Apps.Echo:False", "Demo.Apps.Ticks:True" },
                         services.Select(x => (string)x["action"]["name"] + ":" + (bool)x["stream"]).OrderBy(x => x));
        }

        [Fact]
        public void The_metadata_for_the_page_is_well_formed_when_the_files_start_with_an_XML_declaration()
        {
            const string declaration = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
            using (var environment = new ServerTestEnvironment(declaration + ServerHandshakeTests.Repository, declaration + ServerHandshakeTests.ServiceMap))
            using (var metadata = new SynapseJsMetadataService(environment.MetadataDirectory, TimeSpan.FromSeconds(10)))
            {
                var root = XDocument.Parse(metadata.CurrentMetadataXml).Root;

                Assert.Equal(new[] { "ApplicationMap", "ServiceMap", "MetadataRepository", "IntentsMap" },
                             root.Elements().Select(x => x.Name.LocalName));
            }
        }

        [Fact]
        public void A_message_processor_disposed_before_the_page_initialized_handles_no_later_message()
        {
            var inbox = new InboxTransport();
            var factory = new CountingContextFactory(_context);
            new MessageProcessor(inbox, _outbox, factory).Dispose();

            inbox.Post(new InitialiseRequestMessage());
            inbox.Post(new ConfigureRequestMessage("page", @"{ requestId: 'configure', contextId: 'page', application: { name: 'Demo.Apps.Caller', version: 1 } }"));

            Assert.Equal(0, factory.Created);
        }

        /// <summary>Gives the test's context for each page context and counts them.</summary>
        private sealed class CountingContextFactory : ISynapseJsContextFactory
        {
            private readonly ISynapseJsContext _context;

            public CountingContextFactory(ISynapseJsContext context)
            {
                _context = context;
            }

            public int Created { get; private set; }

            public ISynapseJsContext Create(IOutboxTransport outbox)
            {
                Created++;
                return _context;
            }
        }
    }
}
