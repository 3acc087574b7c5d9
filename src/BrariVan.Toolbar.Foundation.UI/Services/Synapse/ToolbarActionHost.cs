/*
 * Exposes toolbar services to callers on the Synapse interop bus. Each public handler takes a bus
 * message and its invocation context, passes the message fields to a toolbar service, and builds
 * the reply with that message type's builder. Services behind Func factories are fetched on every
 * call; the Lazy ones are created on first use and then kept. The launch and SAML handlers first
 * map the caller to a toolbar application key through the Synapse application map. Workspace
 * status handlers turn service statuses into bus statuses, and the SAML stream filters tokens per
 * subscriber by login type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using BrariVan;
using BrariVan.Toolbar;
using BrariVan.Synapse.Client;
using BrariVan.Synapse;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Synapse.Client.Consume;
using BrariVan.Toolbar.Synapse.Client.Provide;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.UI.Services.Synapse
{
    /// <summary>
    /// Holds no state of its own besides its injected dependencies. The handlers do not share any
    /// mutable data, so they do not depend on each other or on the order they are called in.
    /// </summary>
    internal sealed class ToolbarActionHost : IToolbar1ActionHost
    {
        /// <summary>
        /// One logger shared by all instances. It records failed app key lookups, workspace open
        /// failures and the progress of each SAML subscription.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<ToolbarActionHost>();
        /// <summary>
        /// Environment variable that a launch request can carry with the caller's interop id.
        /// LaunchApp maps it through the interop application map and tries it before any other
        /// referrer source.
        /// </summary>
        private const string PlexusLaunchReferrerAppIdEnvVarName = "PLEXUS_LAUNCH_REFERRER_APP_ID";
        /// <summary>
        /// Environment variable that carries a Synapse component id. LaunchApp reads it only when
        /// the Plexus variable is missing or cannot be mapped, and it takes precedence over the
        /// real caller's identity.
        /// </summary>
        private const string SynapseLaunchReferrerAppIdEnvVarName = "SYNAPSE_LAUNCH_REFERRER_APP_ID";

        /// <summary>
        /// Factories are invoked on each handler call, so every request gets whatever instance the
        /// factory returns at that moment.
        /// </summary>
        private readonly Func<IApplicationServiceProvider> _applicationServiceProviderFactory;
        private readonly Func<ICitrixServiceProvider> _citrixServiceProviderFactory;
        private readonly Func<IPermissionServiceProvider> _permissionServiceProviderFactory;
        private readonly Func<IMisServiceProvider> _misServiceProviderFactory;
        private readonly Func<IAutopushServiceProvider> _autopushServiceProviderFactory;
        private readonly Func<ISharedPreferencesServiceProvider> _sharedPreferencesServiceProviderFactory;
        private readonly Func<IMultiMachineServiceProvider> _multiMachineCallHandlerFactory;
        private readonly Func<IUserPreferencesServiceProvider> _userPreferencesServiceProviderFactory;
        /// <summary>
        /// Held directly rather than through a factory, so every SAML subscription uses this same
        /// provider instance.
        /// </summary>
        private readonly ISamlServiceProvider _samlServiceProvider;
        private readonly Func<IWorkspaceServiceProvider> _workspaceServiceProviderFactory;
        /// <summary>
        /// Lazy dependencies are built on first access and then reused by every later call on this
        /// instance.
        /// </summary>
        private readonly Lazy<ISynapseApplicationMapProvider> _applicationMapProvider;
        private readonly Lazy<IInteropApplicationMap> _interopApplicationMap;
        private readonly Lazy<IWorkspaceStatusProvider> _workspaceStatusProvider;
        private readonly Lazy<IAppsCache> _appsCache;
        private readonly Lazy<IRequiredAuthenticationProvider> _requiredAuthenticationProvider;
        private readonly Lazy<IFeatureFlagManager> _featureFlagManager;
        private readonly Lazy<IToolbarContext> _toolbarContext;

        /// <summary>
        /// Only stores the dependencies. No factory is invoked and no Lazy is read here, so
        /// constructing the host creates no services.
        /// </summary>
        public ToolbarActionHost(
            Func<IApplicationServiceProvider> applicationServiceProviderFactory,
            Func<ICitrixServiceProvider> citrixServiceProviderFactory,
            Func<IPermissionServiceProvider> permissionServiceProviderFactory,
            Func<IMisServiceProvider> misServiceProviderFactory,
            Func<IAutopushServiceProvider> autopushServiceProviderFactory,
            Func<IUserPreferencesServiceProvider> userPreferencesServiceProviderFactory,
            Func<ISharedPreferencesServiceProvider> sharedPreferencesServiceProviderFactory,
            Func<IMultiMachineServiceProvider> multiMachineCallHandlerFactory,
            ISamlServiceProvider samlServiceProvider,
            Func<IWorkspaceServiceProvider> workspaceServiceProviderFactory,
            Lazy<ISynapseApplicationMapProvider> applicationMapProvider,
            Lazy<IInteropApplicationMap> interopApplicationMap,
            Lazy<IWorkspaceStatusProvider> workspaceStatusProvider,
            Lazy<IAppsCache> appsCache,
            Lazy<IRequiredAuthenticationProvider> requiredAuthenticationProvider,
            Lazy<IFeatureFlagManager> featureFlagManager,
            Lazy<IToolbarContext> toolbarContext)
        {
            _applicationServiceProviderFactory = applicationServiceProviderFactory;
            _permissionServiceProviderFactory = permissionServiceProviderFactory;
            _misServiceProviderFactory = misServiceProviderFactory;
            _autopushServiceProviderFactory = autopushServiceProviderFactory;
            _samlServiceProvider = samlServiceProvider;
            _workspaceServiceProviderFactory = workspaceServiceProviderFactory;
            _applicationMapProvider = applicationMapProvider;
            _interopApplicationMap = interopApplicationMap;
            _workspaceStatusProvider = workspaceStatusProvider;
            _sharedPreferencesServiceProviderFactory = sharedPreferencesServiceProviderFactory;
            _multiMachineCallHandlerFactory = multiMachineCallHandlerFactory;
            _userPreferencesServiceProviderFactory = userPreferencesServiceProviderFactory;
            _appsCache = appsCache;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _featureFlagManager = featureFlagManager;
            _toolbarContext = toolbarContext;
            _workspaceStatusProvider = workspaceStatusProvider;
            _citrixServiceProviderFactory = citrixServiceProviderFactory;
        }

        /// <summary>
        /// Oldest launch entry point. It launches message.ApplicationId in default mode, sends the
        /// caller's resolved key as referrer and returns no launch details.
        /// </summary>
        public async Task<VoidMessage1> LaunchApplication1(RunApplicationParamsMessage1 message, IInvocationContext invocationContext)
        {
            // The referrer key is null when the caller is not in the Synapse map or the map lookup
            // fails. The launch still goes ahead with that null referrer.
            var referrerAppKey = await GetSynapseReferrerAppKey(invocationContext.Originator.Application.ToString())
                .ConfigureAwait(false);

            await _applicationServiceProviderFactory.Invoke().LaunchApplication(
                new ApplicationLaunchRequestDto(message.ApplicationId, referrerAppKey, ApplicationLaunchModeDto.Default),
                InteropRequestSource.Synapse).ConfigureAwait(false);

            return VoidMessage1.Instance;
        }

        /// <summary>
        /// Launch with an explicit launch mode, location and parameters, returning the instance id
        /// and whether a new instance was started.
        /// </summary>
        public async Task<ApplicationLaunchResponseMessage1> LaunchApplication2(ApplicationLaunchRequestMessage1 message, IInvocationContext invocationContext)
        {
            var referrerAppKey = await GetSynapseReferrerAppKey(invocationContext.Originator.Application.ToString())
                .ConfigureAwait(false);

            // ConvertLaunchMode runs while the request DTO is built, so an unknown mode throws
            // before the application service is asked to launch anything.
            var response = await _applicationServiceProviderFactory.Invoke().LaunchApplication(
                new ApplicationLaunchRequestDto(
                    message.ApplicationKey,
                    referrerAppKey,
                    ConvertLaunchMode(message.ApplicationLaunchMode),
                    string.IsNullOrEmpty(message.ApplicationLocationName) ? null : message.ApplicationLocationName,
                    string.IsNullOrEmpty(message.ApplicationParameters) ? null : message.ApplicationParameters),
                InteropRequestSource.Synapse)
                .ConfigureAwait(false);

            return ApplicationLaunchResponseMessage1
                .NewBuilder()
                .SetApplicationInstanceId(response.ApplicationInstanceId)
                .SetIsNewInstanceLaunched(response.IsNewInstanceLaunched)
                .Build();
        }

        /// <summary>
        /// Shares LaunchApp with LaunchApplication4 but replies with the older response shape,
        /// which drops the environment variables the launch returned.
        /// </summary>
        public async Task<ApplicationLaunchResponseMessage1> LaunchApplication3(ApplicationLaunchRequestMessage2 message, IInvocationContext invocationContext)
        {
            var response = await LaunchApp(message, invocationContext).ConfigureAwait(false);

            return ApplicationLaunchResponseMessage1
                .NewBuilder()
                .SetApplicationInstanceId(response.ApplicationInstanceId)
                .SetIsNewInstanceLaunched(response.IsNewInstanceLaunched)
                .Build();
        }

        /// <summary>
        /// Resolves the referrer in a fixed order, then launches. Example: if the Plexus variable
        /// is "X" and the interop map knows "X", its key is used as is. Otherwise the Synapse
        /// variable, or if that is absent the caller's application id, is mapped through the
        /// Synapse application map. The result may still be null.
        /// </summary>
        private async Task<ApplicationLaunchResponseDto> LaunchApp(ApplicationLaunchRequestMessage2 message, IInvocationContext invocationContext)
        {
            // Names are compared with case-sensitive ordinal Equals, and the first matching
            // variable wins.
            var referrerId = message.EnvironmentVariables
                .FirstOrDefault(x => x.Name.Equals(PlexusLaunchReferrerAppIdEnvVarName))?.Value;

            string referrerAppKey = null;
            // A failed TryGetAppKey resets the key to null so that the fallback below runs.
            if (referrerId != null && !_interopApplicationMap.Value.TryGetAppKey(referrerId, out referrerAppKey))
            {
                referrerAppKey = null;
            }

            if (referrerAppKey == null)
            {
                // A Synapse referrer variable in the request overrides the caller's real
                // application id.
                referrerAppKey = message.EnvironmentVariables
                    .FirstOrDefault(x => x.Name.Equals(SynapseLaunchReferrerAppIdEnvVarName))?.Value
                    ?? invocationContext.Originator.Application.ToString();

                // This mapping returns null on a miss or on any error, so the launch can still
                // proceed with no referrer.
                referrerAppKey = await GetSynapseReferrerAppKey(referrerAppKey).ConfigureAwait(false);
            }

            return await _applicationServiceProviderFactory.Invoke().LaunchApplication(
                new ApplicationLaunchRequestDto(
                    message.ApplicationKey,
                    referrerAppKey,
                    ConvertLaunchMode(message.ApplicationLaunchMode),
                    string.IsNullOrEmpty(message.ApplicationLocationName) ? null : message.ApplicationLocationName,
                    string.IsNullOrEmpty(message.ApplicationParameters) ? null : message.ApplicationParameters,
                    message.EnvironmentVariables?.ToDictionary(x => x.Name, x => x.Value)),
                InteropRequestSource.Synapse).ConfigureAwait(false);
        }

        /// <summary>
        /// Newest launch reply. It also returns the environment variables that the launch service
        /// reports for the instance.
        /// </summary>
        public async Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message, IInvocationContext invocationContext)
        {
            var response = await LaunchApp(message, invocationContext).ConfigureAwait(false);

            return ApplicationLaunchResponseMessage2
                .NewBuilder()
                .SetApplicationInstanceId(response.ApplicationInstanceId)
                .SetIsNewInstanceLaunched(response.IsNewInstanceLaunched)
                .SetEnvironmentVariables(
                    response.EnvironmentVariables
                        .Select(x => ApplicationEnvironmentVariableMessage1
                            .NewBuilder()
                            .SetName(x.Key)
                            .SetValue(x.Value)
                            .Build()))
                .Build();
        }

        /// <summary>
        /// Uses the id-based IsApplicationRunning overload and reports its answer as the
        /// application's availability.
        /// </summary>
        public async Task<GetApplicationStateResponseMessage1> GetApplicationState1(RunApplicationParamsMessage1 message, IInvocationContext invocationContext)
        {
            var state = await _applicationServiceProviderFactory.Invoke().IsApplicationRunning(message.ApplicationId).ConfigureAwait(false);

            return GetApplicationStateResponseMessage1
                .NewBuilder()
                .SetIsApplicationAvailable(state)
                .Build();
        }

        public Task<IsApplicationRunningResponseMessage1> IsApplicationRunning1(IsApplicationRunningRequestMessage1 message, IInvocationContext invocationContext)
        {
            // The DTO overload returns its answer without awaiting, so this handler wraps the
            // result in an already completed task.
            var state = _applicationServiceProviderFactory.Invoke().IsApplicationRunning(new IsApplicationRunningRequestDto(
                message.ApplicationKey,
                string.IsNullOrEmpty(message.ApplicationInstanceId) ? null : message.ApplicationInstanceId));

            return Task.FromResult(IsApplicationRunningResponseMessage1
                .NewBuilder()
                .SetIsApplicationRunning(state)
                .Build());
        }

        /// <summary>
        /// Passes the service's application list straight into the reply without any filtering.
        /// </summary>
        public async Task<GetAvailableApplicationsResponseMessage1> GetAvailableApplications1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            var apps = await _applicationServiceProviderFactory.Invoke().GetAvailableApplications().ConfigureAwait(false);

            return GetAvailableApplicationsResponseMessage1
                .NewBuilder()
                .SetApplications(apps)
                .Build();
        }

        /// <summary>
        /// Always answers with an empty intents list and consults no service.
        /// </summary>
        public Task<GetIntentsMetadataResponseMessage1> GetIntentsMetadata1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            return Task.FromResult(GetIntentsMetadataResponseMessage1
                .NewBuilder()
                .SetApplications(new IntentsMetadataMessage1[0])
                .Build());
        }

        /// <summary>
        /// Returns the permissions the permission service reports for the requested domain.
        /// </summary>
        public async Task<PermissionCollectionMessage1> GetPermissions1(PermissionRequestArgsMessage1 message, IInvocationContext invocationContext)
        {
            var permissions = await _permissionServiceProviderFactory.Invoke().GetPermissions(message.Domain).ConfigureAwait(false);

            return PermissionCollectionMessage1
                .NewBuilder()
                .SetPermissions(permissions)
                .Build();
        }

        /// <summary>
        /// Routes events by type. "synapse-action-invoked" goes to the autopush service with its
        /// properties only, and the application name is dropped. Every other type is booked with
        /// the MIS service together with the application name.
        /// </summary>
        public async Task<VoidMessage1> BookMisEvent1(MisEventMessage1 message, IInvocationContext invocationContext)
        {
            if (message.EventType == "synapse-action-invoked")
            {
                // Duplicate property keys make ToDictionary throw, so the event is not booked.
                var properties = message.Properties.ToDictionary(x => x.Key, x => x.Value);
                // This call is not awaited here, and the handler returns as soon as it comes back.
                _autopushServiceProviderFactory.Invoke().BookSynapseActionInvoked(properties);
            }
            else
            {
                await _misServiceProviderFactory.Invoke().BookMisEvent(new MisEventDto(
                    message.ApplicationName,
                    message.EventType,
                    message.Properties.ToDictionary(x => x.Key, x => x.Value))).ConfigureAwait(false);
            }

            return VoidMessage1.Instance;
        }

        /// <summary>
        /// Upgrades the old request to the newer message and delegates to OpenWorkspace2.
        /// SerializedAreaLayouts is never set, so OpenWorkspace2 passes null layouts whenever the
        /// builder leaves that field blank.
        /// </summary>
        public async Task<VoidMessage1> OpenWorkspace1(OpenWorkspaceRequestMessage1 message, IInvocationContext invocationContext)
        {
            var message2 = OpenWorkspaceRequestMessage2.NewBuilder()
                .SetSerializedWorkspace(message.SerializedWorkspace)
                .SetSerializedAreaMapping(message.SerializedAreaMapping)
                .Build();

            return await OpenWorkspace2(message2, invocationContext);
        }

        /// <summary>
        /// Deserializes the workspace, the area mapping and the optional area layouts from JSON and
        /// asks the workspace service to open them.
        /// </summary>
        public async Task<VoidMessage1> OpenWorkspace2(OpenWorkspaceRequestMessage2 message, IInvocationContext invocationContext)
        {
            try
            {
                // Malformed JSON throws here. The exception is caught below, logged and rethrown
                // to the bus caller.
                var workspaceDto = JsonConvert.DeserializeObject<WorkspaceDto>(message.SerializedWorkspace);
                // Newtonsoft reads each KeyValuePair from an object with "Key" and "Value"
                // properties. The whole payload must therefore be a JSON array of such objects.
                var areaMapping = JsonConvert.DeserializeObject<KeyValuePair<string, string>[]>(message.SerializedAreaMapping);
                // Layouts are optional. A null, empty or whitespace string sends null to the
                // service instead of attempting to deserialize.
                var areaLayouts = string.IsNullOrWhiteSpace(message.SerializedAreaLayouts) ? null : JsonConvert.DeserializeObject<KeyValuePair<string, string>[]>(message.SerializedAreaLayouts);
                await _workspaceServiceProviderFactory.Invoke().OpenWorkspace(workspaceDto, areaMapping, areaLayouts);
            }
            catch (Exception ex)
            {
                // Logged only as a warning. The bare throw that follows keeps the original stack
                // trace and still fails the call.
                Log.Warn("Exception during opening workspace", ex);
                throw;
            }

            return VoidMessage1.Instance;
        }

        /// <summary>
        /// Older status reply that carries only the status. Statuses other than NotFound, Running
        /// and Unloaded throw NotSupportedException.
        /// </summary>
        public async Task<WorkspaceStatusMessage1> GetWorkspaceStatus1(WorkspaceIdMessage1 message, IInvocationContext invocationContext)
        {
            return ConvertWorkspaceStatusToMessage(
                (await _workspaceStatusProvider.Value
                    .GetWorkspaceStatus(UiKey.Create(message.Value))
                    .ConfigureAwait(false)).Status);
        }

        /// <summary>
        /// Newer reply that also carries the workspace window states, serialized to a JSON string
        /// with Newtonsoft.
        /// </summary>
        public async Task<WorkspaceStatusMessage2> GetWorkspaceStatus2(WorkspaceIdMessage1 message, IInvocationContext invocationContext)
        {
            var workspaceStatus = await _workspaceStatusProvider.Value
                .GetWorkspaceStatus(UiKey.Create(message.Value))
                .ConfigureAwait(false);

            return WorkspaceStatusMessage2
                .NewBuilder()
                .SetWorkspaceStatus(ConvertWorkspaceStatus(workspaceStatus.Status))
                .SetWorkspaceWindowStates(JsonConvert.SerializeObject(workspaceStatus.WorkspaceWindowStates))
                .Build();
        }

        /// <summary>
        /// Converts every status update on the workspace's stream. An unsupported status throws
        /// inside Select, and Rx then ends the stream for this subscriber with that error.
        /// </summary>
        public IObservable<WorkspaceStatusMessage2> GetWorkspaceStatusStream1(WorkspaceIdMessage1 message, IInvocationContext invocationContext)
        {
            return _workspaceStatusProvider.Value
                .GetWorkspaceStatusStream(UiKey.Create(message.Value))
                .Select(status => WorkspaceStatusMessage2
                    .NewBuilder()
                    .SetWorkspaceStatus(ConvertWorkspaceStatus(status.Status))
                    .SetWorkspaceWindowStates(JsonConvert.SerializeObject(status.WorkspaceWindowStates))
                    .Build());
        }

        /// <summary>
        /// The activation call runs synchronously here, and the handler then returns a completed
        /// task.
        /// </summary>
        public Task<VoidMessage1> ActivateWindow1(WindowIdMessage1 message, IInvocationContext invocationContext)
        {
            _workspaceServiceProviderFactory.Invoke()
                .ActivateWindow(UiKey.Create(message.Value));
            return Task.FromResult(VoidMessage1.Instance);
        }

        /// <summary>
        /// Same pattern as ActivateWindow1: the workspace call runs synchronously and a completed
        /// task is returned.
        /// </summary>
        public Task<VoidMessage1> BringWorkspaceToFront1(WorkspaceIdMessage1 message, IInvocationContext invocationContext)
        {
            _workspaceServiceProviderFactory.Invoke()
                .BringWorkspaceToFront(UiKey.Create(message.Value));

            return Task.FromResult(VoidMessage1.Instance);
        }

        /// <summary>
        /// Same synchronous pattern: the save request is issued and a completed task is returned.
        /// </summary>
        public Task<VoidMessage1> SaveWorkspace1(WorkspaceIdMessage1 message, IInvocationContext invocationContext)
        {
            _workspaceServiceProviderFactory.Invoke()
                .SaveWorkspace(UiKey.Create(message.Value));

            return Task.FromResult(VoidMessage1.Instance);
        }

        /// <summary>
        /// Forwards the broker ids and payload to the multi-machine handler and wraps its success
        /// flag in a bool message.
        /// </summary>
        public async Task<BoolMessage1> TrySendMultiMachineMessage2(MultiMachineMessageMessage1 message, IInvocationContext invocationContext)
        {
            var result = await _multiMachineCallHandlerFactory
                .Invoke()
                .TrySendRequest(message.CurrentBrokerId, message.RemoteBrokerId, message.Data)
                .ConfigureAwait(false);

            return BoolMessage1.NewBuilder().SetValue(result).Build();
        }

        /// <summary>
        /// Stores data under the given key through the user preferences service and replies once
        /// the save has finished.
        /// </summary>
        public async Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message, IInvocationContext invocationContext)
        {
            await _userPreferencesServiceProviderFactory.Invoke().SaveToPreferences(message.Key, message.Data).ConfigureAwait(false);
            return VoidMessage1.Instance;
        }

        /// <summary>
        /// Returns the data the user preferences service loads for the given key.
        /// </summary>
        public async Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, IInvocationContext invocationContext)
        {
            var data = await _userPreferencesServiceProviderFactory.Invoke().LoadFromPreferences(message.Key).ConfigureAwait(false);

            return LoadPreferencesResponseMessage1
                .NewBuilder()
                .SetData(data)
                .Build();
        }

        /// <summary>
        /// Returns the content of the snapshot with the given id from the shared preferences
        /// service.
        /// </summary>
        public async Task<SnapshotContentMessage1> GetSnapshot1(SnapshotReferenceMessage1 message, IInvocationContext invocationContext)
        {
            var content = await _sharedPreferencesServiceProviderFactory.Invoke().GetSnapshot(message.Id).ConfigureAwait(false);

            return SnapshotContentMessage1
                .NewBuilder()
                .SetContent(content)
                .Build();
        }

        public async Task<VoidMessage1> DeleteSnapshot1(SnapshotReferenceMessage1 message, IInvocationContext invocationContext)
        {
            await _sharedPreferencesServiceProviderFactory.Invoke().DeleteSnapshot(message.Id).ConfigureAwait(false);
            return VoidMessage1.Instance;
        }

        public async Task<VoidMessage1> UpdateSnapshot1(UpdateSnapshotRequestMessage1 message, IInvocationContext invocationContext)
        {
            await _sharedPreferencesServiceProviderFactory.Invoke()
                .UpdateSnapshot(message.Reference.Id, message.NewName, message.ShareWithOthers)
                .ConfigureAwait(false);
            return VoidMessage1.Instance;
        }

        /// <summary>
        /// Creates a snapshot from path, name and share flag and replies with the id that the
        /// service assigns to it.
        /// </summary>
        public async Task<SnapshotReferenceMessage1> CreateSnapshot1(CreateSnapshotRequestMessage1 message, IInvocationContext invocationContext)
        {
            var id = await _sharedPreferencesServiceProviderFactory.Invoke()
                .CreateSnapshot(message.Path, message.Name, message.ShareWithOthers)
                .ConfigureAwait(false);

            return SnapshotReferenceMessage1
                .NewBuilder()
                .SetId(id)
                .Build();
        }

        public async Task<VoidMessage1> RestoreSnapshot1(SnapshotReferenceMessage1 message, IInvocationContext invocationContext)
        {
            await _sharedPreferencesServiceProviderFactory.Invoke().RestoreSnapshot(message.Id).ConfigureAwait(false);
            return VoidMessage1.Instance;
        }

        /// <summary>
        /// Maps each snapshot description field by field into a bus message. OnlyCurrentUsers is
        /// passed through to the service unchanged.
        /// </summary>
        public async Task<GetSnapshotsResponseMessage1> GetAvailableSnapshots1(GetSnapshotsRequestMessage1 message, IInvocationContext invocationContext)
        {
            var snapshots = await _sharedPreferencesServiceProviderFactory.Invoke().GetAvailableSnapshots(message.Path, message.OnlyCurrentUsers).ConfigureAwait(false);

            return GetSnapshotsResponseMessage1
                .NewBuilder()
                .SetSnapshots(snapshots.Select(x => SnapshotDescriptionMessage1
                    .NewBuilder()
                    .SetName(x.Name)
                    .SetId(x.Id)
                    .SetOwner(x.Owner)
                    .SetPath(x.Path)
                    .SetShared(x.Shared)
                    .Build()))
                .Build();
        }

        /// <summary>
        /// Reads the originator strings right away so the deferred subscription does not need to
        /// keep the invocation context. Nothing is done until someone subscribes, and each
        /// subscriber gets its own pipeline.
        /// </summary>
        public IObservable<SamlMessage1> GetSamlStreaming1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            string originator = invocationContext.Originator.ToString();
            string originatorApp = invocationContext.Originator.Application.ToString();
            // Uses the Observable.Create overload whose subscribe function returns a Task of
            // IDisposable, so SubscribeToSamlStream runs once for each subscriber.
            return Observable.Create((IObserver<SamlMessage1> obs) => SubscribeToSamlStream(obs, originator, originatorApp));
        }

        /// <summary>
        /// Builds one filtered SAML pipeline for one subscriber. It forwards tokens, errors and
        /// completion to the bus observer and returns a disposable that tears the pipeline down.
        /// </summary>
        private async Task<IDisposable> SubscribeToSamlStream(IObserver<SamlMessage1> obs, string originator, string originatorApp)
        {
            Log.Debug("GetSamlStreaming1 subscribing " + originator);

            var samlServiceProvider = _samlServiceProvider;

            // CIDP support is decided once, before the SAML stream is opened. Later changes to the
            // apps cache or the toolbar session do not switch an existing subscription to another
            // stream.
            var isCidpApp = await GetAppCidpSupported(originator, originatorApp).ConfigureAwait(false);

            // For each session, the app's required authentication and the feature flag are fetched
            // asynchronously. Switch drops a pending lookup when a newer session arrives, so only
            // the latest session can reach the filter.
            var subscription = samlServiceProvider.GetSamlStreaming(isCidpApp)
                .Select(session => Observable.FromAsync(async () =>
                {
                    var appRequiredAuthentication = await GetAppRequiredAuthenticationOrDefault(originator, originatorApp).ConfigureAwait(false);
                    // The flag is read for every session, so toggling it takes effect without
                    // resubscribing. If the flag is unset, the false default lets all tokens
                    // through.
                    var dontStream1FaTokensTo2FaApps = _featureFlagManager.Value.GetFlagValue("toolbar.interop.dont_stream_1FA_saml_tokens_to_2FA_app_synapse", false);
                    return (appRequiredAuthentication, dontStream1FaTokensTo2FaApps, session);
                }))
                .Switch()
                .Where(sessionWithContext =>
                {
                    // Nsids sessions always pass. Other sessions are dropped only when the flag is
                    // on and the app's required authentication does not match the session's login
                    // type. Example: flag true and a non-matching login type means the token is
                    // skipped and an info line is logged.
                    if (sessionWithContext.session.LoginType != LoginType.Nsids)
                    {
                        if (sessionWithContext.dontStream1FaTokensTo2FaApps
                            && !_requiredAuthenticationProvider.Value.Matches(sessionWithContext.appRequiredAuthentication, sessionWithContext.session.LoginType))
                        {
                            Log.Info($"Originator's \"{originator}\" required login is {sessionWithContext.appRequiredAuthentication}. So token with login type {sessionWithContext.session.LoginType} would not be sent to the stream.");
                            return false;
                        }
                    }
                    return true;
                })
                .Subscribe(
                    next =>
                    {
                        Log.Debug($"GetSamlStreaming1.OnNext handling by {originator}; saml login type: \"{next.session.LoginType}\"");
                        // Only the SAML assertion text is sent to the bus subscriber. The login
                        // type is used only for filtering and logging.
                        obs.OnNext(SamlMessage1.NewBuilder().SetValue(next.session.SamlAssertion).Build());
                        Log.Debug("GetSamlStreaming1.OnNext handled by " + originator);
                    },
                    ex =>
                    {
                        Log.Debug("GetSamlStreaming1.OnError handling by " + originator);
                        // Errors and completion from the SAML pipeline are passed straight to the
                        // bus observer, which ends that subscriber's stream.
                        obs.OnError(ex);
                        Log.Debug("GetSamlStreaming1.OnError handled by " + originator);
                    },
                    () =>
                    {
                        Log.Debug("GetSamlStreaming1.OnCompleted handling by " + originator);
                        obs.OnCompleted();
                        Log.Debug("GetSamlStreaming1.OnCompleted handled by " + originator);
                    });

            Log.Debug("GetSamlStreaming1 subscribed " + originator);

            // Disposing the returned object unsubscribes from the SAML pipeline, which also stops
            // any pending per-session lookup.
            return Disposable.Create(() =>
            {
                Log.Debug("GetSamlStreaming1 unsubscribing " + originator);
                subscription.Dispose();
                Log.Debug("GetSamlStreaming1 unsubscribed " + originator);
            });
        }

        /// <summary>
        /// Returns null in two cases, each logged as a warning: the originator cannot be mapped to
        /// an app key, or the apps cache has no app for that key.
        /// </summary>
        private async Task<IToolbarApp> GetApp(string originator, string originatorApp)
        {
            var appKey = await GetSynapseReferrerAppKey(originatorApp).ConfigureAwait(false);
            if (appKey == null)
            {
                Log.Warn($"Cannot retrieve Application Key for Synapse Originator \"{originator}\"");
                return null;
            }

            var toolbarApp = _appsCache.Value.GetAppOrNull(appKey);
            if (toolbarApp == null)
            {
                Log.Warn($"Cannot retrieve app for Application Key \"{appKey}\"");
            }

            return toolbarApp;
        }

        /// <summary>
        /// Falls back to default(RequiredAuthentication) when the app is unknown, and that default
        /// is what the SAML filter then compares against.
        /// </summary>
        private async Task<RequiredAuthentication> GetAppRequiredAuthenticationOrDefault(string originator, string originatorApp)
        {
            var toolbarApp = await GetApp(originator, originatorApp);
            var appRequiredAuthentication = toolbarApp?.RequiredAuthentication ?? default(RequiredAuthentication);
            Log.Info($"Application with Application Key \"{toolbarApp?.AppKey}\" and Synapse Originator \"{originator}\" requires \"{appRequiredAuthentication}\" authentication type ");
            return appRequiredAuthentication;
        }

        /// <summary>
        /// Decides whether a subscriber gets CIDP SAML. A known app uses its own CidpSupported
        /// value. An unknown app gets true only when the current toolbar session's identity
        /// provider is CIDP.
        /// </summary>
        private async Task<bool> GetAppCidpSupported(string originator, string originatorApp)
        {
            if (_featureFlagManager.Value.GetFlagValue("toolbar.interop.default_saml_streaming_to_toolbars_idp", false))
            {
                var toolbarApp = await GetApp(originator, originatorApp);
                if (toolbarApp != null)
                {
                    var cidpSupported = toolbarApp.CidpSupported;
                    Log.Info($"Application with Synapse Originator \"{originator}\" has Application Key \"{toolbarApp.AppKey}\" requires \"{(cidpSupported ? "CIDP" : "WebSSO")}\" SAML");
                    return cidpSupported;
                }
                else
                {
                    // With no toolbar session the comparison is false, so an unknown app then gets
                    // the non-CIDP stream.
                    var toolbarCidp = _toolbarContext.Value.Session?.IdentityProvider == IdentityProviderType.CIDP;
                    Log.Info($"Application with Synapse Originator \"{originator}\" has an unknown Application Key and requires unknown SAML type. Will use Toolbar's primary SAML - {_toolbarContext.Value.Session?.IdentityProvider}");
                    return toolbarCidp;
                }
            }
            else
            {
                var toolbarApp = await GetApp(originator, originatorApp);
                if (toolbarApp != null)
                {
                    var cidpSupported = toolbarApp.CidpSupported;
                    Log.Info($"Application with Synapse Originator \"{originator}\" has Application Key \"{toolbarApp.AppKey}\" requires \"{(cidpSupported ? "CIDP" : "WebSSO")}\" SAML");
                    return cidpSupported;
                }
                else
                {
                    var toolbarCidp = _toolbarContext.Value.Session?.IdentityProvider == IdentityProviderType.CIDP;
                    Log.Info($"Application with Synapse Originator \"{originator}\" has an unknown Application Key and requires unknown SAML type. Will use Toolbar's primary SAML - {_toolbarContext.Value.Session?.IdentityProvider}");
                    return toolbarCidp;
                }
            }
        }

        /// <summary>
        /// Tags each version the service reports with the requested application key, because the
        /// service stream carries only the version.
        /// </summary>
        public IObservable<ApplicationVersionUpdateMessage1> GetApplicationVersionUpdateStream1(ApplicationReferenceMessage1 message, IInvocationContext invocationContext)
        {
            return _applicationServiceProviderFactory.Invoke()
                .GetApplicationVersionUpdates(message.ApplicationKey)
                .Select(x => ApplicationVersionUpdateMessage1
                    .NewBuilder()
                    .SetApplicationKey(message.ApplicationKey)
                    .SetApplicationVersion(x)
                    .Build());

        }

        /// <summary>
        /// Maps the three bus launch modes one to one. Any other value throws
        /// ArgumentOutOfRangeException, which fails the launch request.
        /// </summary>
        private ApplicationLaunchModeDto ConvertLaunchMode(ApplicationLaunchMode1 launchMode)
        {
            switch (launchMode)
            {
                case ApplicationLaunchMode1.Default:
                    return ApplicationLaunchModeDto.Default;
                case ApplicationLaunchMode1.MultiInstance:
                    return ApplicationLaunchModeDto.MultiInstance;
                case ApplicationLaunchMode1.SingleInstance:
                    return ApplicationLaunchModeDto.SingleInstance;
                default:
                    throw new ArgumentOutOfRangeException(nameof(launchMode), launchMode, null);
            }
        }

        /// <summary>
        /// Only NotFound, Running and Unloaded have bus equivalents; any other status throws
        /// NotSupportedException.
        /// </summary>
        private static BrariVan.Toolbar.WorkspaceStatus1 ConvertWorkspaceStatus(WorkspaceStatus workspaceStatus)
        {
            switch (workspaceStatus)
            {
                case WorkspaceStatus.NotFound:
                    return BrariVan.Toolbar.WorkspaceStatus1.NotFound;
                case WorkspaceStatus.Running:
                    return BrariVan.Toolbar.WorkspaceStatus1.Running;
                case WorkspaceStatus.Unloaded:
                    return BrariVan.Toolbar.WorkspaceStatus1.Unloaded;
                default:
                    throw new NotSupportedException($"Status {workspaceStatus} is not supported");
            }
        }

        /// <summary>
        /// Uses the same status mapping as ConvertWorkspaceStatus but wraps the result in the older
        /// status message.
        /// </summary>
        private static WorkspaceStatusMessage1 ConvertWorkspaceStatusToMessage(WorkspaceStatus workspaceStatus)
        {
            BrariVan.Toolbar.WorkspaceStatus1 message;

            switch (workspaceStatus)
            {
                case WorkspaceStatus.NotFound:
                    message = BrariVan.Toolbar.WorkspaceStatus1.NotFound;
                    break;
                case WorkspaceStatus.Running:
                    message = BrariVan.Toolbar.WorkspaceStatus1.Running;
                    break;
                case WorkspaceStatus.Unloaded:
                    message = BrariVan.Toolbar.WorkspaceStatus1.Unloaded;
                    break;
                default:
                    throw new NotSupportedException($"Status {workspaceStatus} is not supported");
            }

            return WorkspaceStatusMessage1
                .NewBuilder()
                .SetWorkspaceStatus(message)
                .Build();
        }

        /// <summary>
        /// Maps a Synapse component id to a toolbar application key using the first map that
        /// ApplicationMapUpdates yields. It returns null on a miss or on any exception, so callers
        /// never see a failure from this lookup.
        /// </summary>
        private async Task<string> GetSynapseReferrerAppKey(string callOriginatorReference)
        {
            try
            {
                // FirstAsync waits for the first map. If the sequence completes without a value,
                // it throws InvalidOperationException, which the catch below turns into a logged
                // error and a null result.
                var map = await _applicationMapProvider.Value
                    .ApplicationMapUpdates.FirstAsync().ToTask();

                string appKey;

                // An id that is not in the map gives null rather than whatever the out parameter
                // held.
                if (!map.TryGetApplicationKeyBySynapseComponentId(callOriginatorReference, out appKey))
                {
                    appKey = null;
                }

                return appKey;
            }
            catch (Exception ex)
            {
                // ErrorFormat is given the exception ahead of the format argument, so the caller's
                // reference fills {0} and the exception is logged alongside the message.
                Log.ErrorFormat("Exception while retrieving app key for {0}", ex, callOriginatorReference);
                return null;
            }
        }

        /// <summary>
        /// Reports whether the toolbar runs inside a Citrix session, as returned by the Citrix
        /// service.
        /// </summary>
        public async Task<IsCitrixSessionResponseMessage1> IsCitrixSession1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            var result = await _citrixServiceProviderFactory.Invoke().IsCitrixSession().ConfigureAwait(false);

            return IsCitrixSessionResponseMessage1
                .NewBuilder()
                .SetIsCitrixSession(result)
                .Build();
        }

        /// <summary>
        /// Reports whether the Citrix session is currently connected.
        /// </summary>
        public async Task<IsCitrixSessionConnectedResponseMessage1> IsCitrixSessionConnected1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            var result = await _citrixServiceProviderFactory.Invoke().IsConnected().ConfigureAwait(false);

            return IsCitrixSessionConnectedResponseMessage1
                .NewBuilder()
                .SetIsCitrixSessionConnected(result)
                .Build();
        }

        /// <summary>
        /// Wraps each connection state the Citrix service emits in a bus message. The stream ends
        /// whenever the service stream ends.
        /// </summary>
        public IObservable<IsCitrixSessionConnectedResponseMessage1> IsCitrixSessionConnectedStream1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            return _citrixServiceProviderFactory.Invoke()
                .IsConnectedStream()
                .Select(status => IsCitrixSessionConnectedResponseMessage1
                    .NewBuilder()
                    .SetIsCitrixSessionConnected(status)
                    .Build());
        }
    }
}
