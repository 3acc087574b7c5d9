/*
 * Serves Plexus launch requests on the toolbar side. Launch returns the pseudo instance id at once
 * for toolbar internal clients. Otherwise HandleLaunchRequest launches the application through the
 * application service provider, waits until the new instance has an interop connection, and
 * returns its Plexus instance id. AppLaunchedEventStream pipes launch events to each subscriber,
 * using that call's cancellation token. Every request reads the interop connection through the
 * lazily resolved bridge controller, so calls throw if the bridge has not opened successfully.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarLauncherServices
{
    using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;
    using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
    using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml;
    using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;
    using BrariVan.Toolbar.Foundation.Model.RunningApplication;
    using BrariVan.Toolbar.Synapse.Client;
    using BrariVan.Toolbar.Synapse.Client.Provide;

    using BrariVan.Synapse.Client;

    using static Generated.BrariVan.ToolbarLauncherClient;
    using Generated.Interop;

    using Google.Protobuf.WellKnownTypes;

    using Newtonsoft.Json;

    using global::Plexus;
    using global::Plexus.Channels;
    using global::Plexus.Interop;

    [ManualRegistration]
    internal class AppLauncherServiceImpl : IAppLauncherServiceImpl, AppLauncherService.ILaunchImpl, AppLauncherService.IAppLaunchedEventStreamImpl
    {
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly IApplicationServiceProvider _applicationServiceProvider;
        private readonly IInteropApplicationMap _interopApplicationMap;
        private readonly IInteropAppLaunchedEventProvider _appLaunchedEventProvider;
        /// <summary>
        /// Lazy, so the bridge controller is resolved on first use rather than when this service is
        /// constructed.
        /// </summary>
        private readonly Lazy<IBridgeController> _bridgeControllerLazy;
        /// <summary>
        /// Puts the referrer's Plexus app id into the launched app's environment variables.
        /// </summary>
        private const string LaunchReferrerAppIdEnvVarName = "PLEXUS_LAUNCH_REFERRER_APP_ID";

        public AppLauncherServiceImpl(
            IRunningApplicationRepository runningApplicationRepository,
            IApplicationServiceProvider applicationServiceProvider,
            IInteropApplicationMap interopApplicationMap,
            IInteropAppLaunchedEventProvider appLaunchedEventProvider,
            Lazy<IBridgeController> bridgeControllerLazy)
        {
            _runningApplicationRepository = runningApplicationRepository;
            _applicationServiceProvider = applicationServiceProvider;
            _interopApplicationMap = interopApplicationMap;
            _appLaunchedEventProvider = appLaunchedEventProvider;
            _bridgeControllerLazy = bridgeControllerLazy;
        }

        /// <summary>
        /// Reads ActiveInteropConnection on each access, which throws until the bridge connection
        /// has opened successfully.
        /// </summary>
        private IInteropConnection InteropConnection => _bridgeControllerLazy.Value.ActiveInteropConnection;

        public async Task<AppLaunchResponse> Launch(AppLaunchRequest request, MethodCallContext context)
        {
            Log.Info("Handling launch request by Plexus {{{0}}} from {{{1}}}", request, context);

            // For an app id the repository treats as an internal toolbar client, nothing is
            // launched and its pseudo client instance id is returned directly.
            if (InteropConnection.PlexusClientRepository.IsToolbarInternalClient(request.AppId, out var pseudoClientInstanceId))
            {
                Log.Info($"Returning {pseudoClientInstanceId} AppInstanceId for request {request.AppId} of internal toolbar client");
                return new AppLaunchResponse { AppInstanceId = PlexusHelper.AsLauncherProto(pseudoClientInstanceId) };
            }

            var appInstanceId = await HandleLaunchRequest(request);

            var response = new AppLaunchResponse { AppInstanceId = appInstanceId };
            Log.Info("Handled launch request {0} from {{{1}}}: {2}", request, context, response);
            return response;
        }

        public async Task AppLaunchedEventStream(
            Empty request,
            IWritableChannel<AppLaunchedEvent> responseStream,
            MethodCallContext context)
        {
            Log.Info($"Subscribing to AppLaunchedEventStream by {context.ConsumerApplicationId} ({context.ConsumerApplicationInstanceId})");

            // The consumer's call token is passed so the pipe is tied to the lifetime of this
            // subscription call.
            await _appLaunchedEventProvider.AppLaunchedEventStream.PipeAsync(responseStream, context.CancellationToken);
        }

        private async Task<Generated.Interop.UniqueId> HandleLaunchRequest(AppLaunchRequest request)
        {
            // The toolbar app key comes from the JSON launch parameters, while request.AppId holds
            // the Plexus app id used for proxy lookups below.
            var dto = JsonConvert.DeserializeObject<LaunchParamsDto>(request.LaunchParamsJson);
            var launchMode = Convert(request.LaunchMode);
            var suggestedAppInstanceId = request.SuggestedAppInstanceId.AsPlexusUniqueId();

            // The result is ignored; if the referrer has no mapped key, callerApp keeps its
            // default value and the launch still goes ahead.
            _interopApplicationMap.TryGetAppKey(request.Referrer.AppId, out var callerApp);
            // The suggested id travels as PLEXUS_APP_INSTANCE_ID, which the non-Synapse branch
            // below reads back from the launch response's environment variables.
            var launchEnvironment = new Dictionary<string, string>
            {
                { LaunchReferrerAppIdEnvVarName, request.Referrer.AppId },
                { "PLEXUS_APP_INSTANCE_ID", suggestedAppInstanceId.ToString() }
            };
            var launchResponse = await _applicationServiceProvider.LaunchApplication(
                new ApplicationLaunchRequestDto(dto.AppKey, callerApp, launchMode, environmentVariables: launchEnvironment),
                InteropRequestSource.Plexus).ConfigureAwait(false);

            Log.Info("Application {0} launched. Waiting for its connection.", dto.AppKey);

            // The connection waits below end when the app closes, after three minutes, or at once
            // if the launched instance is not in the repository.
            var cancellation = _runningApplicationRepository.GetApplicationClosedCancellationSource(dto.AppKey, launchResponse.ApplicationInstanceId);
            global::Plexus.UniqueId appInstanceId;
            try
            {
                // Synapse apps reach Plexus through a proxy, so their instance id comes from the
                // resolved proxy client rather than from the environment variables.
                if (InteropConnection.ProxyConnectionRepository.ApplicationMap.TryMapByPlexusAppName(request.AppId, out var synapseApp)
                    && synapseApp.ClientType == ApplicationClientType.Synapse)
                {
                    var synapseAppName = synapseApp.SynapseName;
                    var synapseAppReference = new ApplicationReference(synapseAppName);
                    Log.Info(
                        "Resolving Plexus proxy connection after launching Synapse app through Plexus: synapseAppName={0}, synapseAppInstanceId={1}",
                        synapseAppName,
                        launchResponse.ApplicationInstanceId);
                    var synapseConnection = await InteropConnection.ProxyConnectionRepository.ResolveSynapseConnectionAsync(
                        launchResponse.ApplicationInstanceId,
                        synapseAppReference,
                        cancellation.Token);
                    // Resolved in two steps: first the Synapse connection of the launched
                    // instance, then the Plexus proxy for that connection's reference.
                    var plexusConnection = await InteropConnection.ProxyConnectionRepository
                        .ResolveSynapseToPlexusProxyAsync(synapseConnection.Reference, cancellation.Token)
                        .ConfigureAwait(false);
                    // This proxy client id need not equal request.SuggestedAppInstanceId, which
                    // decides below whether the launched event is fired.
                    appInstanceId = plexusConnection.Client.ApplicationInstanceId;
                    Log.Info(
                        "Resolved Plexus proxy connection after launching Synapse app through Plexus: synapseAppName={0}, synapseAppInstanceId={1}",
                        synapseAppName,
                        appInstanceId);
                }
                else
                {
                    // Throws InvalidOperationException if the launch response lacks the variable;
                    // otherwise the code waits for that instance's Plexus connection.
                    appInstanceId = InteropApplicationLauncherHelper.GetPlexusAppInstanceId(launchResponse.EnvironmentVariables);
                    await InteropConnection.ProxyConnectionRepository.ResolvePlexusConnectionAsync(appInstanceId,
                            request.AppId,
                            cancellation.Token)
                        .ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
            {
                throw new InvalidOperationException(
                    "Application " + dto.AppKey + "#" + launchResponse.ApplicationInstanceId +
                    " closed or timed-out while waiting for its connection after launch request from Plexus");
            }

            // Converted back to the launcher proto type so it can be compared with the suggested
            // id and returned in the response.
            var result = appInstanceId.AsLauncherProto();
            if (result.Equals(request.SuggestedAppInstanceId))
            {
                // There is no need to fire this event if the app instance id resulted from
                // link to an already running app instance (due to the way how IInteropAppLaunchedEventListener.FireEvent works)
                _appLaunchedEventProvider.FireEvent(dto.AppKey, result, request.Referrer);
            }

            return result;
        }

        /// <summary>
        /// Unknown or future modes fall back to Default, with a warning, rather than failing
        /// the request.
        /// </summary>
        private static ApplicationLaunchModeDto Convert(AppLaunchMode mode)
        {
            switch (mode)
            {
                case AppLaunchMode.SingleInstance:
                    return ApplicationLaunchModeDto.SingleInstance;
                case AppLaunchMode.MultiInstance:
                    return ApplicationLaunchModeDto.MultiInstance;
                default:
                    Log.Warn("Unexpected launch mode received: {0}", mode);
                    return ApplicationLaunchModeDto.Default;
            }
        }

        private static readonly global::Plexus.ILogger Log = LogManager.GetLogger<AppLauncherServiceImpl>();
    }
}
