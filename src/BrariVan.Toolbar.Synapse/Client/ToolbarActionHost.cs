/*
 * Exposes toolbar operations to Synapse callers by implementing the action-host interface. Each
 * public method takes a request message and an invocation context, calls a toolbar service, and
 * builds the reply with the message's builder. Most services are reached through factory delegates
 * that are invoked on every request, while the application map, interop map and workspace-status
 * provider are Lazy values that are created once and reused. Application launches first work out
 * which application made the call, through the interop map or GetSynapseReferrerAppKey, and pass
 * that key as the launch referrer. Streaming methods map service updates into messages, and the
 * enum converters at the end throw on values they do not know.
 */
namespace BrariVan.Toolbar.Synapse.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Reactive.Threading.Tasks;
    using System.Threading.Tasks;
    using Common.Logging;
    using BrariVan;
    using BrariVan.Synapse;
    using BrariVan.Synapse.Client;
    using BrariVan.Shell.Contracts.Modularity;
    using BrariVan.Toolbar;
    using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
    using BrariVan.Toolbar.Foundation;
    using BrariVan.Toolbar.Foundation.Preferences;
    using BrariVan.Toolbar.Synapse.Client.Consume;
    using BrariVan.Toolbar.Synapse.Client.Provide;
    using Newtonsoft.Json;
    using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

    /// <summary>
    /// Keeps no mutable state: every field is readonly and set once in the constructor.
    /// </summary>
    [UsedImplicitly]
    internal sealed class ToolbarActionHost : IToolbar1ActionHost
    {
        /// <summary>
        /// Each Func field is invoked again on every request that needs it, so the provider is
        /// resolved at call time rather than held by this host.
        /// </summary>
        private readonly Func<IApplicationServiceProvider> _applicationServiceProviderFactory;
        private readonly Func<IPermissionServiceProvider> _permissionServiceProviderFactory;
        private readonly Func<IMisServiceProvider> _misServiceProviderFactory;
        private readonly Func<IAutopushServiceProvider> _autopushServiceProviderFactory;
        private readonly Func<ISamlServiceProvider> _samlServiceProviderFactory;
        private readonly Func<IWorkspaceServiceProvider> _workspaceServiceProviderFactory;
        /// <summary>
        /// The three Lazy fields are created on the first access to Value and then reused by every
        /// later request.
        /// </summary>
        private readonly Lazy<ISynapseApplicationMapProvider> _applicationMapProvider;
        private readonly Lazy<IInteropApplicationMap> _interopApplicationMap;
        private readonly Lazy<IWorkspaceStatusProvider> _workspaceStatusProvider;
        private readonly Func<ISharedPreferencesServiceProvider> _sharedPreferencesServiceProviderFactory;
        private readonly Func<IMultiMachineServiceProvider> _multiMachineCallHandlerFactory;
        private readonly Func<IUserPreferencesServiceProvider> _userPreferencesServiceProviderFactory;
        /// <summary>
        /// A static logger shared by all instances, used for workspace-open warnings, SAML stream
        /// tracing and failed referrer lookups.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<ToolbarActionHost>();

        /// <summary>
        /// Only stores its arguments; no factory is invoked and no Lazy value is created here, so
        /// construction does no service work.
        /// </summary>
        public ToolbarActionHost(
            Func<IApplicationServiceProvider> applicationServiceProviderFactory,
            Func<IPermissionServiceProvider> permissionServiceProviderFactory,
            Func<IMisServiceProvider> misServiceProviderFactory,
            Func<IAutopushServiceProvider> autopushServiceProviderFactory,
            Func<IUserPreferencesServiceProvider> userPreferencesServiceProviderFactory,
            Func<ISharedPreferencesServiceProvider> sharedPreferencesServiceProviderFactory,
            Func<IMultiMachineServiceProvider> multiMachineCallHandlerFactory,
            Func<ISamlServiceProvider> samlServiceProviderFactory,
            Func<IWorkspaceServiceProvider> workspaceServiceProviderFactory,
            Lazy<ISynapseApplicationMapProvider> applicationMapProvider,
            Lazy<IInteropApplicationMap> interopApplicationMap,
            Lazy<IWorkspaceStatusProvider> workspaceStatusProvider)
        {
            _applicationServiceProviderFactory = applicationServiceProviderFactory;
            _permissionServiceProviderFactory = permissionServiceProviderFactory;
            _misServiceProviderFactory = misServiceProviderFactory;
            _autopushServiceProviderFactory = autopushServiceProviderFactory;
            _samlServiceProviderFactory = samlServiceProviderFactory;
            _workspaceServiceProviderFactory = workspaceServiceProviderFactory;
            _applicationMapProvider = applicationMapProvider;
            _interopApplicationMap = interopApplicationMap;
            _workspaceStatusProvider = workspaceStatusProvider;
            _sharedPreferencesServiceProviderFactory = sharedPreferencesServiceProviderFactory;
            _multiMachineCallHandlerFactory = multiMachineCallHandlerFactory;
            _userPreferencesServiceProviderFactory = userPreferencesServiceProviderFactory;
        }

        /// <summary>
        /// The simplest launch entry point: it launches by application id in default mode, with no
        /// location, parameters or environment variables, and returns no launch result.
        /// </summary>
        public async Task<VoidMessage1> LaunchApplication1(RunApplicationParamsMessage1 message, IInvocationContext invocationContext)
        {
            // The caller's Synapse application id is mapped to a toolbar app key; a null key means
            // the launch goes ahead without a referrer.
            var launchReferrerAppKey = await GetSynapseReferrerAppKey(invocationContext.Originator.Application.ToString()).ConfigureAwait(false);

            await _applicationServiceProviderFactory()
                .LaunchApplication(
                    new ApplicationLaunchRequestDto(
                        applicationKey: message.ApplicationId,
                        launchReferrerAppKey: launchReferrerAppKey,
                        launchMode: ApplicationLaunchModeDto.Default,
                        applicationLocationName: null,
                        applicationParameters: null,
                        environmentVariables: null,
                        uiKey: null,
                        shouldHandleUserActivity: false,
                        width: null, 
                        height: null),
                    InteropRequestSource.Synapse)
                .ConfigureAwait(false);
            return VoidMessage1.Instance;
        }

        /// <summary>
        /// Like LaunchApplication1, but it honours the requested launch mode, location and
        /// parameters, and it reports the instance id and whether a new instance was started.
        /// </summary>
        public async Task<ApplicationLaunchResponseMessage1> LaunchApplication2(ApplicationLaunchRequestMessage1 message, IInvocationContext invocationContext)
        {
            var launchReferrerAppKey = await GetSynapseReferrerAppKey(invocationContext.Originator.Application.ToString()).ConfigureAwait(false);

            var res = await _applicationServiceProviderFactory()
                .LaunchApplication(
                    new ApplicationLaunchRequestDto(
                        applicationKey: message.ApplicationKey,
                        launchReferrerAppKey: launchReferrerAppKey,
                        launchMode: ConvertLaunchMode(message.ApplicationLaunchMode),
                        applicationLocationName: string.IsNullOrEmpty(message.ApplicationLocationName) ? null : message.ApplicationLocationName,
                        applicationParameters: string.IsNullOrEmpty(message.ApplicationParameters) ? null : message.ApplicationParameters,
                        environmentVariables: null,
                        uiKey: null,
                        shouldHandleUserActivity: false,
                        width: null,
                        height: null),
                    InteropRequestSource.Synapse)
                .ConfigureAwait(false);

            return ApplicationLaunchResponseMessage1.NewBuilder()
                .SetApplicationInstanceId(res.ApplicationInstanceId)
                .SetIsNewInstanceLaunched(res.IsNewInstanceLaunched)
                .Build();
        }
        
        /// <summary>
        /// Shares LaunchApp with LaunchApplication4; this variant leaves out the environment
        /// variables that the launch service returns.
        /// </summary>
        public async Task<ApplicationLaunchResponseMessage1> LaunchApplication3(ApplicationLaunchRequestMessage2 message, IInvocationContext invocationContext)
        {
            var res = await LaunchApp(message, invocationContext).ConfigureAwait(false);

            return ApplicationLaunchResponseMessage1.NewBuilder()
                .SetApplicationInstanceId(res.ApplicationInstanceId)
                .SetIsNewInstanceLaunched(res.IsNewInstanceLaunched)
                .Build();
        }

        /// <summary>
        /// Resolves the referrer in two stages before launching: first from the interop referrer
        /// variable through the interop map, then, if that gives nothing, through the Synapse
        /// application map. For example, if the interop variable holds an id that the interop map
        /// does not know, TryGetAppKey fails, the key is reset to null and the Synapse stage runs.
        /// </summary>
        private async Task<ApplicationLaunchResponseDto> LaunchApp(ApplicationLaunchRequestMessage2 message, IInvocationContext invocationContext)
        {
            //find originating app key by the interop referrer app id environment variable
            string? referrerAppKey = null;
            // Only the first entry with this name is used; if there is no match the result is null
            // and the interop stage is skipped.
            var referrerAppId = message.EnvironmentVariables.FirstOrDefault(x => x.Name.Equals(PlexusLaunchReferrerAppIdEnvVarName))?.Value;
            // The explicit reset below makes sure the fallback stage runs, whatever TryGetAppKey
            // left in its out parameter when it failed.
            if (referrerAppId != null && !_interopApplicationMap.Value.TryGetAppKey(referrerAppId, out referrerAppKey))
            {
                //if not defined try the synapse component ID
                referrerAppKey = null;
            }
        
            //find originating app key by synapse component ID
            if (referrerAppKey == null)
            {
                // The Synapse referrer variable takes precedence over the invocation originator,
                // so a caller can name a referrer other than itself; without the variable, the
                // originator's application id is used.
                var synapseReferrerComponentId = message.EnvironmentVariables.FirstOrDefault(x => x.Name.Equals(SynapseLaunchReferrerAppIdEnvVarName))?.Value ?? invocationContext.Originator.Application.ToString();
                referrerAppKey = await GetSynapseReferrerAppKey(synapseReferrerComponentId).ConfigureAwait(false);
            }

            return await _applicationServiceProviderFactory()
                .LaunchApplication(
                    new ApplicationLaunchRequestDto(
                    applicationKey: message.ApplicationKey,
                    launchReferrerAppKey: referrerAppKey,
                    launchMode: ConvertLaunchMode(message.ApplicationLaunchMode),
                    applicationLocationName: string.IsNullOrEmpty(message.ApplicationLocationName) ? null : message.ApplicationLocationName,
                    applicationParameters: string.IsNullOrEmpty(message.ApplicationParameters) ? null : message.ApplicationParameters,
                    environmentVariables: message.EnvironmentVariables?.ToDictionary(x => x.Name, x => x.Value),
                    uiKey: null,
                    shouldHandleUserActivity: false,
                    width: null,
                    height: null),
                    InteropRequestSource.Synapse)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Performs the same launch as LaunchApplication3, but also returns the environment
        /// variables reported by the launch service, as one name/value message per dictionary
        /// entry.
        /// </summary>
        public async Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message, IInvocationContext invocationContext)
        {
            var res = await LaunchApp(message, invocationContext).ConfigureAwait(false);

            return ApplicationLaunchResponseMessage2.NewBuilder()
                .SetApplicationInstanceId(res.ApplicationInstanceId)
                .SetIsNewInstanceLaunched(res.IsNewInstanceLaunched)
                .SetEnvironmentVariables(res.EnvironmentVariables.Select(x => ApplicationEnvironmentVariableMessage1.NewBuilder().SetName(x.Key).SetValue(x.Value).Build()))
                .Build();
        }

        /// <summary>
        /// Reports only whether the application id is running, using the asynchronous single-key
        /// overload; no instance can be given here.
        /// </summary>
        public async Task<GetApplicationStateResponseMessage1> GetApplicationState1(RunApplicationParamsMessage1 message, IInvocationContext invocationContext)
        {
            var isAvailable = await _applicationServiceProviderFactory().IsApplicationRunning(message.ApplicationId).ConfigureAwait(false);
            return GetApplicationStateResponseMessage1.NewBuilder().SetIsApplicationAvailable(isAvailable).Build();
        }
        
        /// <summary>
        /// Uses the DTO overload, which returns a bool directly, so the answer is computed on the
        /// calling thread and wrapped in a completed task; an empty instance id is sent as null.
        /// </summary>
        public Task<IsApplicationRunningResponseMessage1> IsApplicationRunning1(IsApplicationRunningRequestMessage1 message, IInvocationContext invocationContext)
        {
            bool isApplicationRunningAlt = _applicationServiceProviderFactory().IsApplicationRunning(
                new IsApplicationRunningRequestDto(applicationKey: message.ApplicationKey, instanceId: string.IsNullOrEmpty(message.ApplicationInstanceId) ? null : message.ApplicationInstanceId));
            return Task.FromResult(IsApplicationRunningResponseMessage1.NewBuilder().SetIsApplicationRunning(isApplicationRunningAlt).Build());
        }

        /// <summary>
        /// Passes the service's application list straight into the reply without converting it.
        /// </summary>
        public async Task<GetAvailableApplicationsResponseMessage1> GetAvailableApplications1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            var availableApplications = await _applicationServiceProviderFactory().GetAvailableApplications().ConfigureAwait(false);
            return GetAvailableApplicationsResponseMessage1.NewBuilder().SetApplications(availableApplications).Build();
        }

        /// <summary>
        /// Returns an empty application list on every call; no service is consulted.
        /// </summary>
        public Task<GetIntentsMetadataResponseMessage1> GetIntentsMetadata1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            return Task.FromResult(
                GetIntentsMetadataResponseMessage1.NewBuilder().SetApplications(new IntentsMetadataMessage1[0]).Build());
        }

        /// <summary>
        /// Permissions are requested for the domain named in the message and copied into the reply
        /// unchanged.
        /// </summary>
        public async Task<PermissionCollectionMessage1> GetPermissions1(PermissionRequestArgsMessage1 message, IInvocationContext invocationContext)
        {
            var permissions = await _permissionServiceProviderFactory().GetPermissions(message.Domain).ConfigureAwait(false);
            return PermissionCollectionMessage1.NewBuilder().SetPermissions(permissions).Build();
        }

        /// <summary>
        /// Routes by event type: the literal "synapse-action-invoked" goes to the autopush service,
        /// and every other type goes to the MIS service. Properties are converted to a dictionary
        /// in both branches, so duplicate keys throw in either case.
        /// </summary>
        public async Task<VoidMessage1> BookMisEvent1(MisEventMessage1 message, IInvocationContext invocationContext)
        {
            if (message.EventType == "synapse-action-invoked")
            {
                var convProperties = message.Properties.ToDictionary(x => x.Key, x => x.Value);
                // The result of this call is not awaited, so the reply can be sent before any work
                // it starts has finished.
                _autopushServiceProviderFactory().BookSynapseActionInvoked(convProperties);
            }
            else
            {
                await _misServiceProviderFactory().BookMisEvent(
                        new MisEventDto(message.ApplicationName, message.EventType, message.Properties.ToDictionary(x => x.Key, x => x.Value)))
                    .ConfigureAwait(false);
            }

            return VoidMessage1.Instance;
        }

        /// <summary>
        /// The older request shape is copied into an OpenWorkspaceRequestMessage2 without area
        /// layouts, so OpenWorkspace2 takes its no-layout path.
        /// </summary>
        public async Task<VoidMessage1> OpenWorkspace1(OpenWorkspaceRequestMessage1 message, IInvocationContext invocationContext)
        {
            var messageConverted = OpenWorkspaceRequestMessage2
                .NewBuilder()
                .SetSerializedWorkspace(message.SerializedWorkspace)
                .SetSerializedAreaMapping(message.SerializedAreaMapping)
                .Build();

            return await OpenWorkspace2(messageConverted, invocationContext);
        }

        public async Task<VoidMessage1> OpenWorkspace2(OpenWorkspaceRequestMessage2 message, IInvocationContext invocationContext)
        {
            try
            {
                // The workspace and the area mapping are always deserialised; only the area
                // layouts are optional.
                var workspace = JsonConvert.DeserializeObject<WorkspaceDto>(message.SerializedWorkspace);
                var areaMapping = JsonConvert.DeserializeObject<KeyValuePair<string, string>[]>(message.SerializedAreaMapping);
                // A null, empty or whitespace layout string gives null layouts instead of a
                // deserialisation attempt.
                var areaLayouts = string.IsNullOrWhiteSpace(message.SerializedAreaLayouts) ? null : JsonConvert.DeserializeObject<KeyValuePair<string, string>[]>(message.SerializedAreaLayouts);
                await _workspaceServiceProviderFactory().OpenWorkspace(workspace, areaMapping, areaLayouts);
            }
            catch (Exception e)
            {
                // The exception is logged at warning level and rethrown with throw, which keeps
                // the original stack trace and passes the failure to the caller.
                Log.Warn($"Exception during opening workspace", e);
                throw;
            }

            return VoidMessage1.Instance;
        }

        /// <summary>
        /// Returns only the status, converted straight into the older reply message.
        /// </summary>
        public async Task<WorkspaceStatusMessage1> GetWorkspaceStatus1(WorkspaceIdMessage1 message, IInvocationContext invocationContext)
        {
            var workspaceStatus = await _workspaceStatusProvider.Value.GetWorkspaceStatus(UiKey.Create(message.Value)).ConfigureAwait(false);
            return ConvertWorkspaceStatusToMessage(workspaceStatus.Status);
        }
        
        /// <summary>
        /// Adds the workspace window states, serialised to a JSON string, next to the converted
        /// status.
        /// </summary>
        public async Task<WorkspaceStatusMessage2> GetWorkspaceStatus2(WorkspaceIdMessage1 message, IInvocationContext invocationContext)
        {
            var workspaceStatusResult = await _workspaceStatusProvider.Value.GetWorkspaceStatus(UiKey.Create(message.Value)).ConfigureAwait(false);
            return WorkspaceStatusMessage2.NewBuilder()
                .SetWorkspaceStatus(ConvertWorkspaceStatus(workspaceStatusResult.Status))
                .SetWorkspaceWindowStates(JsonConvert.SerializeObject(workspaceStatusResult.WorkspaceWindowStates))
                .Build();
        }
        
        /// <summary>
        /// The provider's stream is obtained when this method is called. Each status it emits is
        /// converted as in GetWorkspaceStatus2, and an unknown status makes the converter throw,
        /// which ends the stream with an error.
        /// </summary>
        public IObservable<WorkspaceStatusMessage2> GetWorkspaceStatusStream1(WorkspaceIdMessage1 message, IInvocationContext invocationContext)
            => _workspaceStatusProvider.Value.GetWorkspaceStatusStream(UiKey.Create(message.Value))
                .Select(status => WorkspaceStatusMessage2.NewBuilder()
                    .SetWorkspaceStatus(ConvertWorkspaceStatus(status.Status))
                    .SetWorkspaceWindowStates(JsonConvert.SerializeObject(status.WorkspaceWindowStates))
                    .Build());

        /// <summary>
        /// Builds the window key from the message value and hands the request to the workspace
        /// service; any task the call returns is not awaited, and the reply is an already completed
        /// task.
        /// </summary>
        public Task<VoidMessage1> ActivateWindow1(WindowIdMessage1 message, IInvocationContext invocationContext)
        {
            _workspaceServiceProviderFactory().ActivateWindow(UiKey.Create(message.Value));
            return Task.FromResult(VoidMessage1.Instance);
        }

        /// <summary>
        /// Follows the same pattern as ActivateWindow1: the request is sent with a workspace key
        /// and a completed reply is returned.
        /// </summary>
        public Task<VoidMessage1> BringWorkspaceToFront1(WorkspaceIdMessage1 message, IInvocationContext invocationContext)
        {
            _workspaceServiceProviderFactory().BringWorkspaceToFront(UiKey.Create(message.Value));
            return Task.FromResult(VoidMessage1.Instance);
        }

        /// <summary>
        /// Follows the same pattern; the save is requested, and the reply does not report its
        /// outcome.
        /// </summary>
        public Task<VoidMessage1> SaveWorkspace1(WorkspaceIdMessage1 message, IInvocationContext invocationContext)
        {
            _workspaceServiceProviderFactory().SaveWorkspace(UiKey.Create(message.Value));
            return Task.FromResult(VoidMessage1.Instance);
        }

        /// <summary>
        /// Forwards the data between the two broker ids and returns the service's boolean result as
        /// the reply value.
        /// </summary>
        public async Task<BoolMessage1> TrySendMultiMachineMessage2(MultiMachineMessageMessage1 message, IInvocationContext invocationContext)
        {
            var multiMachineTasksHost = _multiMachineCallHandlerFactory();
            var result = await multiMachineTasksHost.TrySendRequest(message.CurrentBrokerId, message.RemoteBrokerId, message.Data).ConfigureAwait(false);
            return BoolMessage1.NewBuilder().SetValue(result).Build();
        }

        /// <summary>
        /// The key and data are passed unchanged to the user preference store.
        /// </summary>
        public async Task<VoidMessage1> SaveToPreferences1(SavePreferencesRequestMessage1 message, IInvocationContext invocationContext)
        {
            await _userPreferencesServiceProviderFactory().SaveToPreferences(message.Key, message.Data).ConfigureAwait(false);

            return VoidMessage1.Instance;
        }

        /// <summary>
        /// Returns whatever the store gives back for the key, wrapped in the reply.
        /// </summary>
        public async Task<LoadPreferencesResponseMessage1> LoadFromPreferences1(LoadPreferencesRequestMessage1 message, IInvocationContext invocationContext)
        {
            var result = await _userPreferencesServiceProviderFactory().LoadFromPreferences(message.Key).ConfigureAwait(false);

            return LoadPreferencesResponseMessage1.NewBuilder().SetData(result).Build();
        }

        /// <summary>
        /// The snapshot content is looked up by id and returned as the service produces it.
        /// </summary>
        public async Task<SnapshotContentMessage1> GetSnapshot1(SnapshotReferenceMessage1 message, IInvocationContext invocationContext)
        {
            var result = await _sharedPreferencesServiceProviderFactory().GetSnapshot(message.Id).ConfigureAwait(false);
            return SnapshotContentMessage1.NewBuilder().SetContent(result).Build();
        }

        public async Task<VoidMessage1> DeleteSnapshot1(SnapshotReferenceMessage1 message, IInvocationContext invocationContext)
        {
            await _sharedPreferencesServiceProviderFactory().DeleteSnapshot(message.Id).ConfigureAwait(false);
            return VoidMessage1.Instance;
        }

        /// <summary>
        /// The nested reference supplies the snapshot id, and the new name and sharing flag are
        /// passed along with it.
        /// </summary>
        public async Task<VoidMessage1> UpdateSnapshot1(UpdateSnapshotRequestMessage1 message, IInvocationContext invocationContext)
        {
            await  _sharedPreferencesServiceProviderFactory().UpdateSnapshot(message.Reference.Id, message.NewName, message.ShareWithOthers).ConfigureAwait(false);
            return VoidMessage1.Instance;
        }

        /// <summary>
        /// The service creates the snapshot under the given path and returns its new id, which is
        /// the whole reply.
        /// </summary>
        public async Task<SnapshotReferenceMessage1> CreateSnapshot1(CreateSnapshotRequestMessage1 message, IInvocationContext invocationContext)
        {
            var idOfNewlyCreatedSnapshot = await _sharedPreferencesServiceProviderFactory().CreateSnapshot(message.Path, message.Name, message.ShareWithOthers).ConfigureAwait(false);
            return SnapshotReferenceMessage1.NewBuilder().SetId(idOfNewlyCreatedSnapshot).Build();
        }

        public async Task<VoidMessage1> RestoreSnapshot1(SnapshotReferenceMessage1 message, IInvocationContext invocationContext)
        {
            await _sharedPreferencesServiceProviderFactory().RestoreSnapshot(message.Id).ConfigureAwait(false);
            return VoidMessage1.Instance;
        }

        /// <summary>
        /// Lists the snapshots under a path, optionally only the current user's, and copies five
        /// fields of each one into a description message.
        /// </summary>
        public async Task<GetSnapshotsResponseMessage1> GetAvailableSnapshots1(GetSnapshotsRequestMessage1 message, IInvocationContext invocationContext)
        {
            var snapshots = await _sharedPreferencesServiceProviderFactory().GetAvailableSnapshots(message.Path, message.OnlyCurrentUsers).ConfigureAwait(false);
            return GetSnapshotsResponseMessage1.NewBuilder().SetSnapshots(
                snapshots.Select(x => SnapshotDescriptionMessage1.NewBuilder()
                    .SetName(x.Name)
                    .SetId(x.Id)
                    .SetOwner(x.Owner)
                    .SetPath(x.Path)
                    .SetShared(x.Shared)
                    .Build())).Build();
        }

        /// <summary>
        /// Observable.Create defers all work until something subscribes. The SAML provider is
        /// therefore resolved and subscribed once per subscriber, and each subscriber's lifetime
        /// matches exactly one upstream subscription.
        /// </summary>
        public IObservable<SamlMessage1> GetSamlStreaming1(VoidMessage1 message, IInvocationContext invocationContext)
        {
            // Captured once per call and used only to tag log lines, so interleaved subscriptions
            // from different callers can be told apart.
            var originator = invocationContext.Originator.ToString();
            
            return Observable.Create<SamlMessage1>(obs =>
            {
	            Log.Debug($"GetSamlStreaming1 subscribing {originator}");

                var subscription = _samlServiceProviderFactory().GetSamlStreaming()
                    .Subscribe(
                    next =>
                    {
                        Log.Debug($"GetSamlStreaming1.OnNext handling by {originator}");
                        // Each upstream value is wrapped in a SamlMessage1; errors and completion
                        // are forwarded unchanged by the callbacks that follow.
                        obs.OnNext(SamlMessage1.NewBuilder().SetValue(next).Build());
	                    Log.Debug($"GetSamlStreaming1.OnNext handled by {originator}");
                    },
                    ex =>
                    {
	                    Log.Debug($"GetSamlStreaming1.OnError handling by {originator}");
                        obs.OnError(ex);
	                    Log.Debug($"GetSamlStreaming1.OnError handled by {originator}");
                    },
                    () =>
                    {
	                    Log.Debug($"GetSamlStreaming1.OnCompleted handling by {originator}");
                        obs.OnCompleted();
	                    Log.Debug($"GetSamlStreaming1.OnCompleted handled by {originator}");
                    });

	            Log.Debug($"GetSamlStreaming1 subscribed {originator}");

	            // Disposing the returned handle, for example when the remote caller unsubscribes,
	            // also disposes the upstream subscription.
	            return Disposable.Create(() =>
                {
	                Log.Debug($"GetSamlStreaming1 unsubscribing {originator}");
                    subscription.Dispose();
	                Log.Debug($"GetSamlStreaming1 unsubscribed {originator}");
                });
            });
        }

        /// <summary>
        /// Unlike GetSamlStreaming1, the provider is resolved and its update stream requested when
        /// this method runs; each version it emits is paired with the requested application key.
        /// </summary>
        public IObservable<ApplicationVersionUpdateMessage1> GetApplicationVersionUpdateStream1(ApplicationReferenceMessage1 message, IInvocationContext invocationContext)
            => _applicationServiceProviderFactory()
                .GetApplicationVersionUpdates(message.ApplicationKey)
                .Select(x => ApplicationVersionUpdateMessage1.NewBuilder()
                    .SetApplicationKey(message.ApplicationKey)
                    .SetApplicationVersion(x)
                    .Build());

        /// <summary>
        /// Maps the three known message launch modes one to one. Any other value, such as an
        /// integer cast to the enum, throws ArgumentOutOfRangeException before a launch is
        /// attempted.
        /// </summary>
        private ApplicationLaunchModeDto ConvertLaunchMode(ApplicationLaunchMode1 launchMode)
        {
            switch (launchMode)
            {
                case ApplicationLaunchMode1.Default:
                    return ApplicationLaunchModeDto.Default;
                case ApplicationLaunchMode1.SingleInstance:
                    return ApplicationLaunchModeDto.SingleInstance;
                case ApplicationLaunchMode1.MultiInstance:
                    return ApplicationLaunchModeDto.MultiInstance;
                default:
                    throw new ArgumentOutOfRangeException(nameof(launchMode), launchMode, null);
            }
        }

        /// <summary>
        /// Exists becomes Existing, and the other two names map to themselves; any value not listed
        /// throws NotSupportedException.
        /// </summary>
        private static WorkspaceStatus1 ConvertWorkspaceStatus(WorkspaceStatus workspaceStatus)
        {
            switch (workspaceStatus)
            {
                case WorkspaceStatus.Missing:
                    return WorkspaceStatus1.Missing;
                case WorkspaceStatus.Exists:
                    return WorkspaceStatus1.Existing;
                case WorkspaceStatus.UnknownStatus:
                    return WorkspaceStatus1.UnknownStatus;
                default:
                    throw new NotSupportedException($"Status {workspaceStatus} is not supported");
            }
        }
        
        /// <summary>
        /// Uses the same mapping as ConvertWorkspaceStatus, but builds the older status message
        /// directly.
        /// </summary>
        private static WorkspaceStatusMessage1 ConvertWorkspaceStatusToMessage(WorkspaceStatus workspaceStatus)
        {
            switch (workspaceStatus)
            {
                case WorkspaceStatus.Missing:
                    return WorkspaceStatusMessage1.NewBuilder().SetWorkspaceStatus(WorkspaceStatus1.Missing).Build();
                case WorkspaceStatus.Exists:
                    return WorkspaceStatusMessage1.NewBuilder().SetWorkspaceStatus(WorkspaceStatus1.Existing).Build();
                case WorkspaceStatus.UnknownStatus:
                    return WorkspaceStatusMessage1.NewBuilder().SetWorkspaceStatus(WorkspaceStatus1.UnknownStatus).Build();
                default:
                    throw new NotSupportedException($"Status {workspaceStatus} is not supported");
            }
        }

        /// <summary>
        /// Takes the first application map the provider publishes, waiting if none has arrived yet,
        /// and looks up the component id in it. A missing entry, a failed map retrieval, or a
        /// sequence that completes without a map (FirstAsync then throws) all give null.
        /// </summary>
        private async Task<string?> GetSynapseReferrerAppKey(string callOriginatorReference)
        {
            try
            {
                var map = await _applicationMapProvider.Value.ApplicationMapUpdates.FirstAsync().ToTask();
                return map.TryGetApplicationKeyBySynapseComponentId(callOriginatorReference, out var appKey) ? appKey : null;
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Exception while retrieving app key for {0}", e, callOriginatorReference);

                //If something goes wrong with getting the app key of the launching app then the app will be launched without the reference.
                return null;
            }
        }
    }
}
