/*
 * Adds Plexus broker connection details and an interop instance id to a launching app's
 * environment, then registers that id. The id is taken from the launch message, else from a
 * PLEXUS_APP_INSTANCE_ID already in the dictionary, else newly generated, and the dictionary keeps
 * any id already present. Resolved ids are registered through IPlexusIdRegistrator, and the launch
 * instance id is bound to the exported interop id in IAppInstanceIdsMap so messages arriving
 * before the running application exists can be matched.
 */
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;

using Plexus;
using LogManager = Common.Logging.LogManager;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.EnvironmentVariables
{
    internal sealed class InteropEnvironmentVariablesProvider : IInteropEnvironmentVariablesProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<InteropEnvironmentVariablesProvider>();

        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IInteropBrokerDirectoryProvider _interopBrokerDirProvider;
        private readonly IInteropConnectionSettingsProvider _interopConnectionSettingsProvider;
        private readonly IAppInstanceIdsMap _appInstanceIdsMap;
        private readonly IInteropAppInstancesRepository _appInstancesRepository;
        private readonly IPlexusIdRegistrator _plexusIdRegistrator;

        public InteropEnvironmentVariablesProvider(
            ICommandLineArguments commandLineArguments,
            IInteropBrokerDirectoryProvider interopBrokerDirProvider,
            IInteropConnectionSettingsProvider interopConnectionSettingsProvider,
            IAppInstanceIdsMap appInstanceIdsMap,
            IInteropAppInstancesRepository appInstancesRepository,
            IPlexusIdRegistrator plexusIdRegistrator)
        {
            _commandLineArguments = commandLineArguments;
            _interopBrokerDirProvider = interopBrokerDirProvider;
            _interopConnectionSettingsProvider = interopConnectionSettingsProvider;
            _appInstanceIdsMap = appInstanceIdsMap;
            _appInstancesRepository = appInstancesRepository;
            _plexusIdRegistrator = plexusIdRegistrator;
        }

        public async Task PopulateEnvironmentVariables(ILaunchMessage launchMessage, IDictionary<string, string> environmentDictionary)
        {
            // Any of these three conditions returns before any PLEXUS_* key is written or any id
            // is bound or registered.
            if (_commandLineArguments.DisablePlexusInterop ||
                launchMessage.Launchable.InteropDetails == null ||
                !launchMessage.Launchable.InteropDetails.PlexusInteropEnabled)
            {
                // AUTOBAHN_* env vars are required by synpase app even if interop is disabled
                return;
            }

            environmentDictionary["PLEXUS_BROKER_WORKING_DIR"] = _interopBrokerDirProvider.WorkingDir;
            // Each broker endpoint is exported only when configured: the WebSocket pairs need a
            // non-null Uri, the pipe needs a non-empty string. The port is exported as a decimal
            // string, the address as the full absolute URI.
            if (_interopConnectionSettingsProvider.WebSocketServerAddress != null)
            {
                environmentDictionary["PLEXUS_BROKER_WEBSOCKET_PORT"] = _interopConnectionSettingsProvider.WebSocketServerAddress.Port.ToString();
                environmentDictionary["PLEXUS_BROKER_WEBSOCKET_ADDRESS"] = _interopConnectionSettingsProvider.WebSocketServerAddress.AbsoluteUri;
            }
            if (_interopConnectionSettingsProvider.WebSocketSecureServerAddress != null)
            {
                environmentDictionary["PLEXUS_BROKER_WEBSOCKETSECURE_PORT"] = _interopConnectionSettingsProvider.WebSocketSecureServerAddress.Port.ToString();
                environmentDictionary["PLEXUS_BROKER_WEBSOCKETSECURE_ADDRESS"] = _interopConnectionSettingsProvider.WebSocketSecureServerAddress.AbsoluteUri;
            }
            if (!string.IsNullOrEmpty(_interopConnectionSettingsProvider.PipeServerAddress))
            {
                environmentDictionary["PLEXUS_BROKER_PIPE_ADDRESS"] = _interopConnectionSettingsProvider.PipeServerAddress;
            }

            await PropagateAndRegisterPlexusId(launchMessage, environmentDictionary);

            // Postpone attachment until IRunningApplication is available
            // We need to track interopIds for messages received before IRunningApplication is created.
            _appInstanceIdsMap.BindInstanceIds(launchMessage.AppInstanceId, environmentDictionary["PLEXUS_APP_INSTANCE_ID"]);
        }

        private async Task PropagateAndRegisterPlexusId(ILaunchMessage launchMessage, IDictionary<string, string> environmentDictionary)
        {
            // Worked cases: message id A with dictionary id B keeps B in the dictionary, binds B
            // in the repository and registers A then B; no message id with dictionary id B
            // registers B once; neither id generates G, writes G and registers G.
            var environmentVariablesAppInstanceId = InteropApplicationLauncherHelper.GetPlexusAppInstanceIdSafe(environmentDictionary);
            // A null or unparsable InteropAppInstanceId becomes null instead of failing the
            // launch.
            var messageAppInstanceId = ExtractIdSafe(launchMessage.InteropAppInstanceId);

            // May be set by Synapse job on Msg Starter launch
            if (!messageAppInstanceId.HasValue)
            {
                messageAppInstanceId = environmentVariablesAppInstanceId;

                // Create new only if neither app job nor message starter already provided it.
                if (!messageAppInstanceId.HasValue)
                {
                    // Generated ids are logged so a launch can be traced to its interop id.
                    messageAppInstanceId = UniqueId.Generate();

                    Log.Info($"InteropInstanceId {messageAppInstanceId} generated for app {launchMessage.AppKey}");
                }
            }

            // An id already in the dictionary is never overwritten; instead it is bound to the
            // launch instance id in the repository.
            if (!environmentVariablesAppInstanceId.HasValue)
            {
                environmentDictionary["PLEXUS_APP_INSTANCE_ID"] = messageAppInstanceId.ToString();
            }
            else
            {
                _appInstancesRepository.BindPlexusInteropIdToInstanceId(environmentVariablesAppInstanceId.Value, launchMessage.AppInstanceId);
            }

            // PlexusBroker initiates its own registration before completion
            // This ensures that interop id are exposed as fast as possible.
            // This will impose ordering for tests launching broker. But it protects PB itself.
            if (launchMessage.AppKey == "PlexusBroker")
                return;
            // Failures are logged as warnings and swallowed, so a registration error never aborts
            // the launch or the binding done afterwards by the caller.
            try
            {
                // We have to assume that these changes:
                //      - receive HostDetails for the moment this call happens
                //      - will be applicable for after the moment this call happens
                Log.Info($"RegisterPlexusInstanceId Appkey:{launchMessage.AppKey} InstanceId:{messageAppInstanceId.Value}");
                // Registration is awaited before the launch continues; the second call runs only
                // when the dictionary id differs from the one just registered, so the same id is
                // not registered twice here.
                await _plexusIdRegistrator.RegisterPlexusInstanceId(messageAppInstanceId.Value);
                if (environmentVariablesAppInstanceId.HasValue && messageAppInstanceId != environmentVariablesAppInstanceId)
                {
                    Log.Info($"RegisterPlexusInstanceId Appkey:{launchMessage.AppKey} InstanceId:{environmentVariablesAppInstanceId.Value}");
                    await _plexusIdRegistrator.RegisterPlexusInstanceId(environmentVariablesAppInstanceId.Value);
                }
            }
            catch (Exception e)
            {
                // RegisterPlexusInstanceId ignores duplicates., we rely on it.
                // Any duplicates after the call, happen only in case when instanceId is supplied from outside
                // and on the moment of the call we get an answer.
                // It can happen only in case of gamma launcher, with a known issue.

                Log.Warn($"Exception occured while RegisterPlexusInstanceId:{Environment.NewLine}{e}");
            }
        }

        /// <summary>
        /// Any exception thrown while parsing yields null, so the caller falls back to the
        /// dictionary id or a generated one.
        /// </summary>
        private UniqueId? ExtractIdSafe(string serializedId)
        {
            try
            {
                return UniqueId.FromString(serializedId);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
