/*
 * Bridges two interop layers, Plexus and Synapse, so that a Synapse action request is served by
 * calling a mapped Plexus method. InteropConnectionFactory bundles a Plexus client repository, a
 * Synapse bridge client and a proxy connection repository into one connection.
 * InteropLifecycleEventListener drains lifecycle and invocation event streams from both sides and
 * republishes them through Rx subjects or an event reporter. PlexusToSynapseProxy opens a Synapse
 * messaging connection on behalf of one Plexus connection and hands itself to that connection as
 * the action host. When Synapse asks for an action, the proxy resolves the mapping and metadata
 * and returns a PlexusToSynapseProxyAction, which translates request bytes, calls the Plexus
 * method through the caller's own proxy client and translates the reply back. ConnectAsync must
 * finish before any action is requested, because action lookup needs the Synapse connection
 * descriptor it sets.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling;
using Plexus;
using BrariVan.Synapse.Client.Protocol;
using Generated.Interop;
using Generated.BrariVan;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar.Plexus;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Synapse.Model.References;
using Google.Protobuf;
using Plexus.Channels;
using Plexus.Interop;
using UniqueId = Plexus.UniqueId;
using ActionReference = BrariVan.Synapse.Client.ActionReference;
using ApplicationInstanceReference = BrariVan.Synapse.Client.ApplicationInstanceReference;
using MessageReference = BrariVan.Synapse.Client.MessageReference;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;

internal class InteropConnectionFactory : IInteropConnectionFactory
{
    private readonly IProxyConnectionRepositoryFactory _proxyConnectionRepositoryFactory;
    private readonly ISynapseBridge1ClientFactory _synapseBridge1ClientFactory;
    private readonly IClientRepositoryFactory _clientRepositoryFactory;
    private readonly IPlexusBrokerConfigProvider _configProvider;

    public InteropConnectionFactory(IProxyConnectionRepositoryFactory proxyConnectionRepositoryFactory,
        ISynapseBridge1ClientFactory synapseBridge1ClientFactory,
        IClientRepositoryFactory clientRepositoryFactory,
        IPlexusBrokerConfigProvider configProvider)
    {
        _proxyConnectionRepositoryFactory = proxyConnectionRepositoryFactory;
        _synapseBridge1ClientFactory = synapseBridge1ClientFactory;
        _clientRepositoryFactory = clientRepositoryFactory;
        _configProvider = configProvider;
    }

    /// <summary>
    /// Each call builds a fresh set of three collaborators, so connections share no repositories.
    /// The two repositories are created synchronously before the Synapse client is awaited, and the
    /// client repository is rooted at the broker working directory taken from configuration.
    /// </summary>
    public async Task<IInteropConnection> OpenConnectionAsync()
    {
        var proxyConnectionRepository = _proxyConnectionRepositoryFactory.Create();
        var plexusClientRepository = _clientRepositoryFactory.Create(_configProvider.BrokerWorkingDir);
        var synapseClient = await _synapseBridge1ClientFactory.CreateAsync().ConfigureAwait(false);
        return new InteropConnection(plexusClientRepository, synapseClient, proxyConnectionRepository);
    }
}

[ManualRegistration]
internal class InteropLifecycleEventListener : IInteropLifecycleEventListener, IPlexusAppLifecycleEventStreamProvider
{
    private static readonly ILogger Log = LogManager.GetLogger<InteropLifecycleEventListener>();
    private readonly IFeatureFlagManager _featureFlagManager;
    private readonly IInteropEventReporter _interopEventReporter;
    private readonly IToolbarContext _toolbarContext;

    private readonly Subject<AppLifecycleEvent> _plexusAppLifecycleEventSubject =
        new Subject<AppLifecycleEvent>();

    private readonly Subject<EventMessage1> _synapseLifecycleEventSubject =
        new Subject<EventMessage1>();

    public InteropLifecycleEventListener(IFeatureFlagManager featureFlagManager, IInteropEventReporter interopEventReporter,
        IToolbarContext toolbarContext)
    {
        _featureFlagManager = featureFlagManager;
        _interopEventReporter = interopEventReporter;
        _toolbarContext = toolbarContext;
    }

    /// <summary>
    /// The returned task joins two parts: the Synapse listener, and a task built by CombineTasks
    /// from the per-client tasks. Each IToolbarClient emitted by the repository starts its own
    /// lifecycle and invocation listeners. Task.Run starts every listener on the thread pool, so
    /// the synchronous prefix of each async method (opening the stream, querying the flag) does not
    /// run on the caller. The listeners catch every exception themselves, so a broken stream ends
    /// its own task without faulting the others.
    /// </summary>
    public Task Listen(IInteropConnection interopConnection)
    {
        return Task.WhenAll(
            Task.Run(() => ListenForSynapseLifecycleEventsAsync(interopConnection.SynapseClient)),
            interopConnection.PlexusClientRepository.GetClientObservable<IToolbarClient>().Select(client =>
                    Task.WhenAll(Task.Run(() => ListenForPlexusLifecycleEventsAsync(client)), 
                        Task.Run(() => ListenForPlexusInvocationEventsAsync(client))))
                .CombineTasks());
    }

    public IObservable<AppLifecycleEvent> PlexusAppLifecycleEventStream => _plexusAppLifecycleEventSubject;

    public IObservable<EventMessage1> SynapseLifecycleEventStream => _synapseLifecycleEventSubject;

    /// <summary>
    /// Forwards each lifecycle event to the subject as it arrives and only returns once the stream
    /// ends or fails. Subscribers of PlexusAppLifecycleEventStream therefore run on the consuming
    /// thread, inside ConsumeAsync.
    /// </summary>
    private async Task ListenForPlexusLifecycleEventsAsync(IToolbarClient toolbarClient)
    {
        try
        {
            Log.Info("Start listening Plexus lifecycle events");

            var eventChannel = toolbarClient.AppLifecycleService.GetLifecycleEventStream(new Google.Protobuf.WellKnownTypes.Empty());

            await eventChannel.ResponseStream
                .ConsumeAsync(@event => _plexusAppLifecycleEventSubject.OnNext(@event))
                .ConfigureAwait(false);

            Log.Info("Plexus lifecycle event stream completed");
        }
        catch (Exception ex)
        {
            // Not logging as error during toolbar shutdown, because of expected error
            if (_toolbarContext.IsShuttingDown)
                Log.Info(
                    $"Plexus lifecycle event stream completed with exception {ex.GetType().Name} on toolbar shutdown");
            else
                Log.Error(ex, "Plexus lifecycle event stream completed with error");
        }
    }

    private async Task ListenForPlexusInvocationEventsAsync(IToolbarClient toolbarClient)
    {
        try
        {
            // The flag defaults to false, so when it is absent or off the method returns at once
            // and invocation events for this client are never read. The task then completes
            // immediately, and the per-client wait depends only on the lifecycle listener.
            if (!await _featureFlagManager.GetFlagValueAsync("toolbar.interop.invocation_mis_reporting", false))
            {
                Log.Info("Interop event reporting is disabled via feature flag 'toolbar.interop.invocation_mis_reporting'");
                return;
            }
            Log.Info("Start listening Plexus invocation events");

            var eventChannel = toolbarClient.AppLifecycleService.GetInvocationEventStream(new Google.Protobuf.WellKnownTypes.Empty());

            // Each invocation event is passed straight to the reporter, one at a time, in stream
            // order.
            await eventChannel.ResponseStream
                .ConsumeAsync(_interopEventReporter.OnInvocationEvent)
                .ConfigureAwait(false);

            Log.Info("Plexus invocation event stream completed");
        }
        catch (Exception ex)
        {
            // Not logging as error during toolbar shutdown, because of expected error
            if (_toolbarContext.IsShuttingDown)
                Log.Info(
                    $"Plexus invocation event stream completed with exception {ex.GetType().Name} on toolbar shutdown");
            else
                Log.Error(ex, "Plexus invocation event stream completed with error");
        }
    }

    private async Task ListenForSynapseLifecycleEventsAsync(ISynapseBridge1Client synapseClient)
    {
        try
        {
            Log.Info("Start listening Synapse lifecycle events");
            // Bridges the callback-based subscription to an awaitable. The TrySet variants let
            // only the first terminal signal count, so a late completion after an error cannot
            // throw.
            var completion = new TaskCompletionSource<bool>();
            // Do logs each error before Retry sees it, so every failed attempt is logged,
            // including ones that are later retried.
            using (synapseClient.Host1.GetEventStream1(TimeSpan.FromSeconds(30))
                       .Do(_ => { }, ex => Log.Error(ex, "Synapse lifecycle event stream error received"))
                       .Retry(3) // Retry in the case interrupt during plexus client creation
                       .Subscribe(ev => _synapseLifecycleEventSubject.OnNext(ev),
                           ex => completion.TrySetException(ex),
                           () => completion.TrySetResult(true)))
            {
                // The using block keeps the subscription alive until the stream terminates and
                // disposes it afterwards, including when the await throws.
                await completion.Task.ConfigureAwait(false);
            }

            Log.Info("Synapse lifecycle event stream completed");
        }
        catch (Exception ex)
        {
            // Not logging as error during toolbar shutdown, because of expected error
            if (_toolbarContext.IsShuttingDown)
                Log.Info(
                    $"Synapse lifecycle event stream completed with exception {ex.GetType().Name} on toolbar shutdown");
            else
                Log.Error(ex, "Synapse lifecycle event stream completed with error");
        }
    }
}

/// <summary>
/// Immutable holder for an application key. ToString gives the form "AppKey: x" for logging.
/// </summary>
internal sealed class LaunchParamsDto
{
    public LaunchParamsDto(string appKey)
    {
        AppKey = appKey;
    }

    public string AppKey { get; }

    public override string ToString()
    {
        return "AppKey: " + AppKey;
    }
}

/// <summary>
/// Immutable identity of a Plexus connection with value equality over all three fields, so two
/// descriptors built from the same ids compare and hash alike, for example as dictionary keys.
/// </summary>
internal sealed class PlexusConnectionDescriptor
{
    public PlexusConnectionDescriptor(UniqueId connectionId, string appId, UniqueId appInstanceId)
    {
        ConnectionId = connectionId;
        AppId = appId;
        AppInstanceId = appInstanceId;
    }

    public UniqueId ConnectionId { get; }
    public string AppId { get; }
    public UniqueId AppInstanceId { get; }

    private bool Equals(PlexusConnectionDescriptor other)
    {
        // string.Equals is ordinal and treats two null AppIds as equal, matching GetHashCode,
        // where a null AppId contributes 0.
        return ConnectionId.Equals(other.ConnectionId) &&
               string.Equals(AppId, other.AppId) &&
               AppInstanceId.Equals(other.AppInstanceId);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // The class is sealed, so an is-check is enough to guarantee both sides have the same
        // type.
        return obj is PlexusConnectionDescriptor && Equals((PlexusConnectionDescriptor)obj);
    }

    public override int GetHashCode()
    {
        // Multiply-by-397-then-xor combining. unchecked lets the products wrap instead of
        // throwing. With field hashes 1, 2 and 3: (1*397)^2 = 399, then 399*397 = 158403, and
        // 158403^3 = 158400.
        unchecked
        {
            var hashCode = ConnectionId.GetHashCode();
            hashCode = (hashCode * 397) ^ (AppId != null ? AppId.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ AppInstanceId.GetHashCode();
            return hashCode;
        }
    }

    public override string ToString()
    {
        return $"{nameof(ConnectionId)}: {ConnectionId}, {nameof(AppId)}: {AppId}, {nameof(AppInstanceId)}: {AppInstanceId}";
    }
}

/// <summary>
/// Stands in on the Synapse side for one Plexus connection. It owns the messaging connection
/// created in ConnectAsync and builds a PlexusToSynapseProxyAction for each action Synapse asks it
/// to host.
/// </summary>
internal sealed class PlexusToSynapseProxy : IDisposable, IActionHost
{
    private static readonly ILogger Log = LogManager.GetLogger<PlexusToSynapseProxy>();
    private readonly IMessagingConnectionFactory _messagingConnectionFactory;
    private readonly MessageTranslator _messageTranslator;
    private readonly SynapseActionMap _synapseActionMap;

    private readonly SynapseMetadataDictionaryProvider
        _synapseMetadataDictionaryProvider;

    private readonly IProxyConnectionRepository _proxyConnectionRepository;

    public PlexusToSynapseProxy(PlexusConnectionDescriptor plexusConnectionDescriptor, ClientIdentity synapseIdentity,
        IMessagingConnectionFactory messagingConnectionFactory,
        MessageTranslator messageTranslator, SynapseActionMap synapseActionMap,
        SynapseMetadataDictionaryProvider synapseMetadataDictionaryProvider,
        IProxyConnectionRepository proxyConnectionRepository)
    {
        // Only these two dependencies are checked here. The others are stored as given.
        if (synapseActionMap == null)
            throw new ArgumentNullException("synapseActionMap");
        if (synapseMetadataDictionaryProvider == null)
            throw new ArgumentNullException("synapseMetadataDictionaryProvider");

        _messagingConnectionFactory = messagingConnectionFactory;
        PlexusConnectionDescriptor = plexusConnectionDescriptor;
        SynapseIdentity = synapseIdentity;
        _messageTranslator = messageTranslator;

        _synapseActionMap = synapseActionMap;
        _synapseMetadataDictionaryProvider = synapseMetadataDictionaryProvider;
        _proxyConnectionRepository = proxyConnectionRepository;
    }

    public PlexusConnectionDescriptor PlexusConnectionDescriptor { get; }
    public ClientIdentity SynapseIdentity { get; }

    public IMessagingConnection Client { get; private set; }
    public SynapseConnectionDescriptor SynapseConnectionDescriptor { get; private set; }

    /// <summary>
    /// Client is assigned before the Synapse connection is resolved, so there is a window in which
    /// Client exists but SynapseConnectionDescriptor is still null. An action requested in that
    /// window makes GetHostedAction throw.
    /// </summary>
    public async Task ConnectAsync()
    {
        Log.Info($"Connecting using {SynapseIdentity} for plexus connection {PlexusConnectionDescriptor}");

        var client = await CreateClient().ConfigureAwait(false);
        Client = client;
        var synapseConnection = await _proxyConnectionRepository
            .ResolveSynapseConnectionAsync(SynapseIdentity.ApplicationInstanceId, SynapseIdentity.ApplicationReference)
            .ConfigureAwait(false);

        // Pairs the application reference from this proxy's own identity with the instance part of
        // the resolved connection's reference.
        SynapseConnectionDescriptor = new SynapseConnectionDescriptor(
            new ApplicationInstanceReference(SynapseIdentity.ApplicationReference, synapseConnection.Reference.Instance), 
            SynapseIdentity.ApplicationInstanceId);
        
        Log.Info(
            $"Connection using {SynapseIdentity} have been established. ConnectionDescriptor: {SynapseConnectionDescriptor}");
    }

    /// <summary>
    /// The try/catch only covers a synchronous throw from Create. A fault carried by the returned
    /// task is not logged here and surfaces when ConnectAsync awaits it. CancellationToken.None
    /// means client creation cannot be cancelled from this class.
    /// </summary>
    private Task<IMessagingConnection> CreateClient()
    {
        try
        {
            return _messagingConnectionFactory.Create(SynapseIdentity, this, CancellationToken.None);
        }
        catch (Exception ex)
        {
            Log.Warn(ex, $"Failed to create Synapse client for Identity {SynapseIdentity}");
            throw;
        }
    }

    /// <summary>
    /// Client is null until ConnectAsync has assigned it, hence the null-conditional call.
    /// </summary>
    public void Dispose()
    {
        Client?.Dispose();
    }

    /// <summary>
    /// GetAction and GetStreaming both return the same kind of object, because
    /// PlexusToSynapseProxyAction implements both hosted-action interfaces. Which Invoke runs
    /// depends on the interface the caller uses.
    /// </summary>
    public IHostedAction GetAction(ActionReference actionReference)
    {
        return GetHostedAction(actionReference);
    }

    public IHostedStreamingAction GetStreaming(ActionReference actionReference)
    {
        return GetHostedAction(actionReference);
    }

    /// <summary>
    /// Steps run in a fixed order: map lookup, metadata lookup, metadata creation, then the
    /// connection check. Mapping and metadata errors are therefore reported even before the
    /// connection is established. Each call returns a new action object and caches nothing.
    /// </summary>
    private PlexusToSynapseProxyAction GetHostedAction(ActionReference actionReference)
    {
        if (actionReference == null)
        {
            throw new ArgumentNullException(nameof(actionReference));
        }

        Log.Debug($"GetHostAction is called for {actionReference} Synapse action");

        if (!_synapseActionMap.TryGetBySynapseName(actionReference, out var actionMapping))
        {
            throw new InvalidOperationException(
                $"Cannot find mapping of Synapse action {actionReference} to a Plexus method. Please check PlexusActionMap.xml.");
        }

        Log.Debug(
            $"Found Plexus method mapping {actionMapping.PlexusServiceName}.{actionMapping.PlexusMethodName} for {actionReference} Synapse action");

        var synapseAction = GetActionFromSynapseMetadata(actionReference);

        if (synapseAction is null)
        {
            throw new InvalidOperationException(
                $"Cannot find definition of Synapse action {actionReference} in metadata. Please check mapping in PlexusActionMap.xml and ensure that the action is defined in MetadataRepository.xml.");
        }

        Log.Debug($"Found Synapse action {synapseAction} for reference {actionReference}");

        var actionMetadata = CreateActionMetadata(actionReference, synapseAction);
        Log.Debug($"Created ActionMetadata: {actionMetadata}");

        // The property is copied to a local so that the null check and the later use read the same
        // value.
        var synapseConnection = SynapseConnectionDescriptor;
        if (synapseConnection == null)
        {
            Log.Warn(
                $"GetHostAction for {actionReference} is invoked before connection is established for {SynapseIdentity}");
            throw new InvalidOperationException("Synapse connection is not established yet");
        }

        return new PlexusToSynapseProxyAction(synapseConnection.Reference, actionMetadata, actionMapping,
            this.PlexusConnectionDescriptor,
            _messageTranslator, _proxyConnectionRepository);
    }

    /// <summary>
    /// The locals are declared outside the try so the catch block can log whichever message
    /// references were built before the failure.
    /// </summary>
    private static ActionMetadata CreateActionMetadata(ActionReference actionReference, IAction action)
    {
        MessageReference inputMessageReference = null;
        MessageReference outputMessageReference = null;
        try
        {
            inputMessageReference = new MessageReference(action.InputMessage.ToString());
            outputMessageReference = new MessageReference(action.OutputMessage.ToString());

            // An action counts as streaming only if at least one attribute is a
            // StreamingActionAttribute. A null or empty attribute list gives ActionKind.Action.
            var actionKind = action.Attributes == null || action.Attributes.All(x => !(x is StreamingActionAttribute))
                ? ActionKind.Action
                : ActionKind.Streaming;

            return new ActionMetadata(actionReference, inputMessageReference, outputMessageReference, actionKind);
        }
        catch (Exception ex)
        {
            Log.Warn(ex,
                $"Failed to create ActionMetadata for action {action} with reference {actionReference}. InputMessageReference: {inputMessageReference}; OutputMessageReference: {outputMessageReference}");
            throw;
        }
    }

    /// <summary>
    /// The client-side ActionReference is converted to a metadata reference through its string
    /// form, and the action is looked up as the metadata super user. A null result is returned as
    /// is, and GetHostedAction turns it into an exception.
    /// </summary>
    private IAction GetActionFromSynapseMetadata(ActionReference actionReference)
    {
        IActionReference actionReferenceRaw = null;
        IApplicationReference synapseSuperUser = null;
        try
        {
            actionReferenceRaw = MetadataFactory.CreateActionReferenceFromString(actionReference.ToString());
            synapseSuperUser = _synapseMetadataDictionaryProvider.Current.SuperUser;
            var action = _synapseMetadataDictionaryProvider.Current.GetAction(actionReferenceRaw, synapseSuperUser);
            return action;
        }
        catch (Exception ex)
        {
            Log.Warn(ex,
                $"Failed to get Synapse action from action reference {actionReference}. SuperUser: {synapseSuperUser}; Reference: {actionReferenceRaw}");
            throw;
        }
    }
}

/// <summary>
/// Serves one Synapse action by forwarding it to the mapped Plexus method on the fixed target
/// connection. The unary form returns a single translated reply, and the streaming form emits one
/// translated message per Plexus response.
/// </summary>
internal sealed class PlexusToSynapseProxyAction : IHostedAction, IHostedStreamingAction
{
    private static readonly ILogger Log = LogManager.GetLogger<PlexusToSynapseProxyAction>();
    private readonly ApplicationInstanceReference _synapseInstanceReference;

    private readonly MessageTranslator _messageTranslator;
    private readonly ActionMapItem _actionMapping;
    private readonly PlexusConnectionDescriptor _plexusConnection;
    private readonly IProxyConnectionRepository _proxyConnectionRepository;

    public PlexusToSynapseProxyAction(ApplicationInstanceReference synapseInstanceReference,
        ActionMetadata metadata, ActionMapItem actionMapping,
        PlexusConnectionDescriptor plexusConnection,
        MessageTranslator messageTranslator, IProxyConnectionRepository proxyConnectionRepository)
    {
        Metadata = metadata;
        _synapseInstanceReference = synapseInstanceReference;
        _messageTranslator = messageTranslator;
        _proxyConnectionRepository = proxyConnectionRepository;

        _actionMapping = actionMapping;
        _plexusConnection = plexusConnection;
    }

    public ActionMetadata Metadata { get; }

    /// <summary>
    /// The outgoing Plexus call is made through the proxy client that belongs to the Synapse
    /// originator, not through this proxy's own connection. The method reference pins the call to
    /// the target by both application id and connection id. Message references are rebuilt from
    /// strings so the translator receives metadata-model references.
    /// </summary>
    async Task<byte[]> IHostedAction.Invoke(byte[] request, IInvocationContext invocationContext)
    {
        var proxy = await _proxyConnectionRepository.ResolveSynapseToPlexusProxyAsync(invocationContext.Originator);
        Log.Info(
            "Translating Synapse call {0} from {1} to {2} to Plexus call {3}.{4} from {5}#{6} to {7}#{8}",
            Metadata.Reference, invocationContext.Originator, _synapseInstanceReference,
            _actionMapping.PlexusServiceName, _actionMapping.PlexusMethodName,
            proxy.Client.ApplicationId, proxy.Client.ConnectionId, _plexusConnection.AppId,
            _plexusConnection.ConnectionId);

        var input = _messageTranslator.TranslateSynapseToPlexus(
            MetadataFactory.CreateMessageReferenceFromString(Metadata.InputMessageReference.ToString()),
            request);

        var callDescriptor = new MethodCallDescriptor(ProvidedMethodReference.CreateWithConnectionId(
            _actionMapping.PlexusServiceName, _actionMapping.PlexusMethodName, _plexusConnection.AppId,
            _plexusConnection.ConnectionId));

        var output = await proxy.Client.CallInvoker.CallUnary<byte[], byte[]>(callDescriptor, input)
            .ConfigureAwait(false);

        var result = _messageTranslator.TranslatePlexusToSynapse(
            MetadataFactory.CreateMessageReferenceFromString(Metadata.OutputMessageReference.ToString()), output);

        Log.Info(
            "Successfully translated Synapse call {0} from {1} to {2} to Plexus call {3}.{4} from {5}#{6} to {7}#{8}",
            Metadata.Reference, invocationContext.Originator, _synapseInstanceReference,
            _actionMapping.PlexusServiceName, _actionMapping.PlexusMethodName,
            proxy.Client.ApplicationId, proxy.Client.ConnectionId, _plexusConnection.AppId,
            _plexusConnection.ConnectionId);

        return result;
    }

    IObservable<byte[]> IHostedStreamingAction.Invoke(byte[] request, IInvocationContext invocationContext)
    {
        // Observable.Create makes the call lazy: nothing runs until subscription, and every
        // subscription opens its own Plexus call. The token passed in is cancelled when the
        // subscriber disposes, which stops ConsumeAsync. When the async body finishes the observer
        // is completed, and any exception is delivered through OnError.
        return Observable.Create<byte[]>(async (observer, cancellationToken) =>
        {
            var proxy = await _proxyConnectionRepository.ResolveSynapseToPlexusProxyAsync(invocationContext.Originator);
            var callDescriptor = new MethodCallDescriptor(ProvidedMethodReference.CreateWithConnectionId(
                _actionMapping.PlexusServiceName, _actionMapping.PlexusMethodName, _plexusConnection.AppId,
                _plexusConnection.ConnectionId));

            Log.Info(
                "Translating Synapse streaming call {0} from {1} to {2} to Plexus call {3}.{4} from {5}#{6} to {7}#{8}",
                Metadata.Reference, invocationContext.Originator, _synapseInstanceReference,
                _actionMapping.PlexusServiceName, _actionMapping.PlexusMethodName,
                proxy.Client.ApplicationId, proxy.Client.ConnectionId, _plexusConnection.AppId,
                _plexusConnection.ConnectionId);

            var input = _messageTranslator.TranslateSynapseToPlexus(
                MetadataFactory.CreateMessageReferenceFromString(Metadata.InputMessageReference.ToString()),
                request);

            // The server-streaming call is made through the originator's proxy client, the same
            // way as the unary path.
            var responseChannel = proxy.Client.CallInvoker.CallServerStreaming<byte[], byte[]>(callDescriptor, input);

            await responseChannel.ResponseStream.ConsumeAsync(response =>
            {
                // Each response is translated and pushed as soon as it is read, so responses reach
                // the observer in stream order.
                var result = _messageTranslator.TranslatePlexusToSynapse(
                    MetadataFactory.CreateMessageReferenceFromString(Metadata.OutputMessageReference.ToString()),
                    response);
                observer.OnNext(result);
            }, cancellationToken).ConfigureAwait(false);

            Log.Info(
                "Successfully translated Synapse streaming call {0} from {1} to {2} to Plexus call {3}.{4} from {5}#{6} to {7}#{8}",
                Metadata.Reference, invocationContext.Originator, _synapseInstanceReference,
                _actionMapping.PlexusServiceName, _actionMapping.PlexusMethodName,
                proxy.Client.ApplicationId, proxy.Client.ConnectionId, _plexusConnection.AppId,
                _plexusConnection.ConnectionId);
        });
    }
}
