/*
 * Connects a browser JS context to Synapse messaging by exposing a facade object and a context
 * factory to script. Initialize registers both. Later, a call to OnSynapseInitialize builds the
 * metadata service and translator, runs the main messaging script, and sets the initialized flag.
 * OnCreateContext and OnSynapseGetMetadataXml refuse to run until that flag is set. Each created
 * context gets its own transport, invoker and factories, but all of them share the static
 * serializer, the metadata service and the translator. Dispose releases created contexts and the
 * metadata service only once the flag is set.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Synapse.Client;
using BrariVan.Synapse.Model.Xml.Serialization;
using BrariVan.Synapse.WebBrowser.Internal;
using BrariVan.Synapse.WebBrowser.Internal.JsonSerialization;

using Common.Logging;


namespace BrariVan.Synapse.WebBrowser
{
    public sealed class SynapseJsBridge : ISynapseJsBridge
    {
        /// <summary>
        /// Name under which the facade is registered; the factory path registered in Initialize is
        /// this name plus ".CreateContext".
        /// </summary>
        private const string MessagingFacadeJsObjectName = "messagingFacade";
        private const string CreateContextFunctionName = "CreateContext";

        /// <summary>
        /// Created in the static constructor and shared by every bridge instance.
        /// </summary>
        private static readonly ILog Log;

        /// <summary>
        /// One serializer shared by every bridge and every context it creates; WarmupAsync runs
        /// through this same instance.
        /// </summary>
        private static readonly SynapseJsonSerializer SynapseJsonSerializer;

        private readonly IJsContext _jsContext;

        private readonly ISynapseJsOptions _options;

        /// <summary>
        /// Null until OnSynapseInitialize runs; the translator and every created context depend on
        /// it.
        /// </summary>
        private SynapseJsMetadataService _metadataService;

        private SynapseJsMessageTranslator _metadataTranslator;

        private SynapseJsMessagingFacade _messagingFacade;

        /// <summary>
        /// Holds every context handed to script, so Dispose can release them; a concurrent bag lets
        /// creation and disposal run on different threads.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentBag<ISynapseJsContext> _createdContexts
            = new System.Collections.Concurrent.ConcurrentBag<ISynapseJsContext>();

        /// <summary>
        /// Set only at the end of OnSynapseInitialize, after messaging.js has completed; guards
        /// GetMetadataXml, CreateContext and the cleanup in Dispose.
        /// </summary>
        private bool _synapseInitialized;

        static SynapseJsBridge()
        {
            Log = LogManager.GetLogger(typeof(SynapseJsBridge));
            SynapseJsonSerializer = new SynapseJsonSerializer();
        }


        /// <summary>
        /// Starts seven thread-pool tasks: five deserialize an empty JSON object into a DTO type
        /// and two construct the XML serializers. The one-time setup for those types therefore
        /// happens before real traffic arrives. The returned task completes when all seven tasks
        /// finish.
        /// </summary>
        public static Task WarmupAsync()
        {
            Log.InfoFormat("Warmup");

            return Task.WhenAll(
                Task.Factory.ScheduleOnThreadPool(() => SynapseJsonSerializer.Deserialize<ConfigurationRequestDto>("{}")),
                Task.Factory.ScheduleOnThreadPool(() => SynapseJsonSerializer.Deserialize<OnCompleteNotificationDto>("{}")),
                Task.Factory.ScheduleOnThreadPool(() => SynapseJsonSerializer.Deserialize<OnNextNotificationDto>("{}")),
                Task.Factory.ScheduleOnThreadPool(() => SynapseJsonSerializer.Deserialize<ServiceDto>("{}")),
                Task.Factory.ScheduleOnThreadPool(() => SynapseJsonSerializer.Deserialize<InvocationRequestDto>("{}")),
                Task.Factory.ScheduleOnThreadPool(() => new MetadataRepositorySerializer()),
                Task.Factory.ScheduleOnThreadPool(() => new ServiceMapSerializer())
            );
        }


        public SynapseJsBridge(IJsContext jsContext, ISynapseJsOptions options)
        {
            _jsContext = jsContext;
            _options = options;
        }


        /// <summary>
        /// Order matters: the facade must exist before it is registered, and messaging.preconfig.js
        /// runs before both registrations. Script calls to messagingFacade.CreateContext are routed
        /// to OnCreateContext.
        /// </summary>
        public async Task Initialize()
        {
            Log.Info("Initializing");

            // The facade gets a reference to this bridge, which gives it access to the internal
            // handlers below.
            _messagingFacade = new SynapseJsMessagingFacade(this);

            await _jsContext.ExecuteEmbeddedScript("messaging.preconfig.js").ConfigureAwait(false);

            await _jsContext.RegisterJsObject(MessagingFacadeJsObjectName, _messagingFacade).ConfigureAwait(false);
            await _jsContext.RegisterJsObjectFactory("messagingFacade.CreateContext", this.OnCreateContext).ConfigureAwait(false);

            Log.Info("Initialized");
        }

        /// <summary>
        /// Before initialization nothing has been created, so nothing is released. TryTake empties
        /// the bag, so each context is disposed once even if Dispose runs again. Contexts are
        /// released before the metadata service they use.
        /// </summary>
        public void Dispose()
        {
            if (_synapseInitialized)
            {
                while (_createdContexts.TryTake(out ISynapseJsContext context))
                {
                    context.Dispose();
                }

                _metadataService?.Dispose();
            }
        }

        /// <summary>
        /// Idempotent once it succeeds. The flag is set last, so if messaging.js throws, the next
        /// call rebuilds the metadata service and translator. The call blocks the calling thread
        /// until the script finishes.
        /// </summary>
        internal void OnSynapseInitialize()
        {
            if (_synapseInitialized)
            {
                return;
            }

            _metadataService = new SynapseJsMetadataService(
                _options.MetadataDirectory, _options.DefaultActionTimeout);

            _metadataTranslator = new SynapseJsMessageTranslator(_metadataService);

            Log.Info("Handling Initialize()");
            _jsContext.ExecuteEmbeddedScript("messaging.js")
                      .ConfigureAwait(false)
                      .GetAwaiter()
                      .GetResult();

            _synapseInitialized = true;
        }

        /// <summary>
        /// Returns whatever XML the metadata service currently holds; throws
        /// InvalidOperationException before OnSynapseInitialize has completed.
        /// </summary>
        internal string OnSynapseGetMetadataXml()
        {
            if (!_synapseInitialized)
            {
                throw new InvalidOperationException("Synapse JS facade is not initialized yet");
            }

            Log.Info("Handling GetMetadataXml()");

            return _metadataService.CurrentMetadataXml;
        }

        /// <summary>
        /// Builds the per-context chain. The script transport feeds the hosted action invoker, the
        /// invoker feeds the action host factory, that factory and a protocol connection factory
        /// for the configured endpoint make up the connection factory, and everything goes into the
        /// new context. The context is recorded so Dispose can release it.
        /// </summary>
        private ISynapseJsContext OnCreateContext()
        {
            if (!_synapseInitialized)
            {
                throw new InvalidOperationException("Synapse JS facade is not initialized yet");
            }

            Log.Info("Injecting Synapse facade into the provided JS context");

            var transport = new Transport.ScriptExecutionTransport(_jsContext, SynapseJsonSerializer);
            var hostedActionInvoker = new SynapseJsHostedActionInvoker(transport, SynapseJsonSerializer, _metadataTranslator);

            var actionHostFactory = new SynapseJsActionHostFactory(_metadataService, hostedActionInvoker);

            var connectionFactory = new SynapseJsConnectionFactory(
                new Client.Protocol.MessagingConnectionFactory(_options.Endpoint),
                _metadataTranslator, actionHostFactory, _metadataService, _options);
            
            var context = new SynapseJsContext(transport, SynapseJsonSerializer, _metadataService,
                                               connectionFactory, hostedActionInvoker);

            _createdContexts.Add(context);

            Log.Info("Injected Synapse facade into the provided JS context");

            return context;
        }
    }
}
