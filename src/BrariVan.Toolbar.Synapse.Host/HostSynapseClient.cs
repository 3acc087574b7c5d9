/*
 * Wraps a single lazily created IHost1Client. Every method awaits the same cached task, so the
 * first call of any method triggers the connection and later calls reuse it. Requests go to the
 * Toolbar1 service, except StartPlexusApplication, which uses SynapseBridge1. The methods log
 * around each call and unwrap one field or list from the response. A failing call faults the
 * returned task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan;
using BrariVan.Synapse;
using BrariVan.Toolbar;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Synapse.Host
{
    internal sealed class HostSynapseClient : IHostSynapseClient
    {
        private static readonly ILog Log = LogManager.GetLogger<HostSynapseClient>();

        /// <summary>
        /// Holds the connection task shared by all methods of this instance.
        /// </summary>
        private readonly Lazy<Task<IHost1Client>> _clientLazyTask;

        public HostSynapseClient(IHostClientFactory hostClientFactory)
        {
            // Lazy created from a delegate defaults to ExecutionAndPublication, so Create runs at
            // most once even when first calls race. If the connection task faults, that faulted
            // task stays cached, and every later call rethrows the same failure.
            _clientLazyTask = new Lazy<Task<IHost1Client>>(hostClientFactory.Create);
        }

        public async Task<string[]> GetAvailableApplications()
        {
            Log.DebugFormat("Getting available applications via Synapse");

            var client = await _clientLazyTask.Value.ConfigureAwait(false);
            var response = await client.Toolbar1.GetAvailableApplications1().ConfigureAwait(false);

            // ToArray copies the response's application list into a new array, which is both
            // logged and returned.
            var result = response.Applications.ToArray();
            Log.DebugFormat("Available application were received: {0}", string.Join(", ", result));
            return result;
        }

        public async Task<bool> IsApplicationRunning(IsApplicationRunningRequestMessage1 message)
        {
            Log.TraceFormat("Checking if application is running: appKey={0}, appInstanceId={1}",
                message.ApplicationKey, message.ApplicationInstanceId);

            var client = await _clientLazyTask.Value.ConfigureAwait(false);
            var result = await client.Toolbar1.IsApplicationRunning1(message).ConfigureAwait(false);

            Log.DebugFormat("Checked if application is running: appKey={0}, appInstanceId={1}, result={2}",
                message.ApplicationKey, message.ApplicationInstanceId, result.IsApplicationRunning);
            // Only the boolean is returned; the rest of the response is dropped.
            return result.IsApplicationRunning;
        }

        public async Task<ApplicationLaunchResponseMessage2> StartApplication(ApplicationLaunchRequestMessage2 message)
        {
            Log.DebugFormat("Processing app launch request: appKey={0}, appLaunchMode={1}, appLocation={2}, appParams={3}",
                message.ApplicationKey, message.ApplicationLaunchMode, message.ApplicationLocationName,
                message.ApplicationParameters);

            var client = await _clientLazyTask.Value.ConfigureAwait(false);
            // Regular launches use the Toolbar1 service; the response is returned as received.
            var response = await client.Toolbar1.LaunchApplication4(message).ConfigureAwait(false);

            Log.InfoFormat(
                "Processed app launch request: appKey={0}, appLaunchMode={1}, appLocation={2}, appParams={3}, appInstanceId={4}, isNewInstance={5}",
                message.ApplicationKey, message.ApplicationLaunchMode, message.ApplicationLocationName,
                message.ApplicationParameters, response.ApplicationInstanceId, response.IsNewInstanceLaunched);
            return response;
        }

        public async Task<ApplicationLaunchResponseMessage2> StartPlexusApplication(ApplicationLaunchRequestMessage2 message)
        {
            Log.DebugFormat("Processing Plexus app launch request: appKey={0}, appLaunchMode={1}, appLocation={2}, appParams={3}",
                message.ApplicationKey, message.ApplicationLaunchMode, message.ApplicationLocationName,
                message.ApplicationParameters);

            var client = await _clientLazyTask.Value.ConfigureAwait(false);
            // Same request and response types as StartApplication, but sent through the
            // SynapseBridge1 service.
            var response = await client.SynapseBridge1.LaunchApplication4(message).ConfigureAwait(false);

            Log.InfoFormat(
                "Processed Plexus app launch request: appKey={0}, appLaunchMode={1}, appLocation={2}, appParams={3}, appInstanceId={4}, isNewInstance={5}",
                message.ApplicationKey, message.ApplicationLaunchMode, message.ApplicationLocationName,
                message.ApplicationParameters, response.ApplicationInstanceId, response.IsNewInstanceLaunched);
            return response;
        }

        public async Task BookMisEvent(string eventType, IDictionary<string, string> parameters)
        {
            Log.DebugFormat("Booking mis event {0}", eventType);

            var client = await _clientLazyTask.Value.ConfigureAwait(false);
            // Select is deferred, so the pair messages are built only when the sequence is
            // enumerated. Null parameters make Select throw, which faults the returned task.
            var pairs = parameters.Select(x =>
                new MisPairMessage1.Builder()
                    .SetKey(x.Key)
                    .SetValue(x.Value)
                    .Build());
            var request = new MisEventMessage1.Builder()
                .SetApplicationName("default")
                .SetEventType(eventType)
                .SetProperties(pairs)
                .Build();

            await client.Toolbar1.BookMisEvent1(request).ConfigureAwait(false);

            Log.DebugFormat("Mis event {0} was booked", eventType);
        }

        public async Task<bool> TrySendMultiMachineMessage(
            string currentBrokerId,
            string remoteBrokerId,
            byte[] data)
        {
            Log.TraceFormat("Sending multi-machine call to toolbar");

            var client = await _clientLazyTask.Value.ConfigureAwait(false);
            var messageBuilder = MultiMachineMessageMessage1.NewBuilder()
                .SetCurrentBrokerId(currentBrokerId)
                .SetData(data);

            // A remote broker id is set only when it is non-empty, so null and empty both leave
            // the field unset.
            if (!String.IsNullOrEmpty(remoteBrokerId))
            {
                messageBuilder.SetRemoteBrokerId(remoteBrokerId);
            }

            var result = await client.Toolbar1.TrySendMultiMachineMessage2(messageBuilder.Build()).ConfigureAwait(false);

            Log.TraceFormat(result.Value
                ? "Multi-machine call has been sent"
                : "Failed to send multi-machine call");

            // The service's boolean is returned as is; a false result is logged but raises no
            // error.
            return result.Value;
        }

        public async Task<String> LoadFromPreferences(String key)
        {
            var client = await _clientLazyTask.Value.ConfigureAwait(false);
            var result = await client.Toolbar1.LoadFromPreferences1(
                    LoadPreferencesRequestMessage1.NewBuilder()
                        .SetKey(key)
                        .Build());

            // The key is sent as given, and the stored Data string is returned unchanged.
            return result.Data;
        }

        public async Task SaveToPreferences(String key, String value)
        {
            var client = await _clientLazyTask.Value.ConfigureAwait(false);
            await client.Toolbar1.SaveToPreferences1(
                SavePreferencesRequestMessage1.NewBuilder()
                    .SetKey(key)
                    .SetData(value)
                    .Build());
        }
    }
}
