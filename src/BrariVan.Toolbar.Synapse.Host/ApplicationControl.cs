/*
 * Answers the environment's application questions by turning each application reference into a key
 * through the current application map and forwarding the request to IHostSynapseClient. The map is
 * fetched once, blocking, in the constructor, and a subscription keeps it current afterwards. Each
 * public async operation runs on the thread pool through TaskHelper and reads the latest map. The
 * key "TBNG" is answered locally in every operation without calling the client: it always counts
 * as available, launches return a fixed response, and its state is always Running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Synapse.Host.Configuration;

namespace BrariVan.Toolbar.Synapse.Host
{
    internal sealed class ApplicationControl : IApplicationControl, IDisposable
    {
        /// <summary>
        /// Name of the environment variable attached to each launch request, carrying the referring
        /// instance's application.
        /// </summary>
        private const string LaunchReferrerAppIdEnvVarName = "SYNAPSE_LAUNCH_REFERRER_APP_ID";

        /// <summary>
        /// Fixed reply for "TBNG" launches: an empty-Guid instance id, with false for whether a new
        /// instance was launched.
        /// </summary>
        private static readonly LaunchApplicationResponse
            ToolbarLaunchResponse = new LaunchApplicationResponse(Guid.Empty.ToString(), false);

        private static readonly ILog Log = LogManager.GetLogger<ApplicationControl>();

        private readonly CompositeDisposable _anchor = new CompositeDisposable();
        private readonly IInteropConfigurationProvider _interopConfigurationProvider;
        private readonly IHostSynapseClient _hostSynapseClient;

        /// <summary>
        /// The field is written by the subscription callback and read from thread-pool work.
        /// Because the whole reference is swapped, a reader sees either the old map or the new one.
        /// </summary>
        private volatile IApplicationMap _applicationMap;

        public ApplicationControl(
            IInteropConfigurationProvider interopConfigurationProvider,
            IHostSynapseClient hostSynapseClient)
        {
            _interopConfigurationProvider = interopConfigurationProvider;
            _hostSynapseClient = hostSynapseClient;
            // Blocks the constructing thread until the source yields its first map, so the field
            // is set before any other method runs. If the source completes without producing a
            // value, FirstAsync throws and construction fails.
            _applicationMap = _interopConfigurationProvider.ApplicationMapSource.FirstAsync().GetAwaiter().GetResult();

            // Each later emission replaces the map, and the subscription is held in _anchor.
            _anchor.Add(
                _interopConfigurationProvider.ApplicationMapSource.Subscribe(a => { _applicationMap = a; }));

            Log.Info("Initialized");
        }

        public void Dispose()
        {
            Log.DebugFormat("Disposing");
        }

        public async Task<IEnumerable<IApplicationReference>> FilterAvailable(IEnumerable<IApplicationReference> applicationReferences)
        {
            return await TaskHelper.ScheduleOnThreadPool(async () =>
            {
                Log.DebugFormat("Filter Available applications was executed");

                var appsCache = await _hostSynapseClient.GetAvailableApplications().ConfigureAwait(false);
                // "TBNG" is added so references that map to it pass the filter even when the
                // client does not list it. Example: the client returns ["A"], and the references
                // map to "A", "B" and "TBNG"; the first and third are kept.
                var appsCacheHashSet = new System.Collections.Generic.HashSet<string>(appsCache)
                {
                    "TBNG"
                };

                // ToArray runs the filter once, inside the thread-pool work, so the log line and
                // the returned result see the same items.
                var result = applicationReferences
                    .Where(x => appsCacheHashSet.Contains(_applicationMap.MapName(x)))
                    .ToArray();

                Log.DebugFormat(
                    "Following Available appsCache was found: {0}",
                    string.Join(", ", result.Select(x => x.Name)));
                return result;
            }).ConfigureAwait(false);
        }

        public bool IsMultiMachine(IApplicationReference applicationReference) =>
            _applicationMap.IsMultiMachine(applicationReference);

        public Task<LaunchApplicationResponse> LaunchApplication(LaunchApplicationRequest launchRequest)
        {
            return TaskHelper.ScheduleOnThreadPool(async () =>
            {
                Log.InfoFormat("Processing app launch request: {0}", launchRequest);


                var reference = launchRequest.ApplicationReference;
                var appKey = _applicationMap.MapName(reference);

                // Launches of "TBNG" never reach the client and return the fixed response.
                if (appKey == "TBNG")
                {
                    Log.Debug("Start Application was executed for Toolbar. Answering without checking");
                    return ToolbarLaunchResponse;
                }

                Log.DebugFormat("Mapped referefence {0} to appKey={1}", reference, appKey);

                var launchMessage = ApplicationLaunchRequestMessage2.NewBuilder()
                    .SetApplicationKey(appKey)
                    .SetApplicationLaunchMode(ConvertLaunchMode(launchRequest.StartMode))
                    .SetEnvironmentVariables(new[]
                    {
                        ApplicationEnvironmentVariableMessage1.NewBuilder()
                            .SetName(LaunchReferrerAppIdEnvVarName)
                            .SetValue(launchRequest.LaunchReferrerInstanceReference.Application.ToString())
                            .Build()
                    })
                    .Build();


                // The map decides per reference whether the request goes through
                // StartPlexusApplication or StartApplication. Both take the same message.
                var launchResponse = _applicationMap.IsPlexusBridgeEnabled(reference)
                    ? await _hostSynapseClient.StartPlexusApplication(launchMessage).ConfigureAwait(false)
                    : await _hostSynapseClient.StartApplication(launchMessage).ConfigureAwait(false);

                // Copies only the instance id and the new-instance flag into the environment's
                // response type.
                var response = new LaunchApplicationResponse(launchResponse.ApplicationInstanceId, launchResponse.IsNewInstanceLaunched);

                Log.InfoFormat("Processed app launch request: {0}. Result: {1}", launchRequest, response);

                return response;
            });
        }

        /// <summary>
        /// Any start mode other than new-or-existing or new instance throws, and the task returned by
        /// LaunchApplication then faults.
        /// </summary>
        private static ApplicationLaunchMode1 ConvertLaunchMode(ApplicationStartMode startMode)
        {
            switch (startMode)
            {
                case ApplicationStartMode.NewOrExistingInstance:
                    return ApplicationLaunchMode1.SingleInstance;
                case ApplicationStartMode.NewInstance:
                    return ApplicationLaunchMode1.MultiInstance;
                default:
                    throw new ArgumentOutOfRangeException(nameof(startMode), startMode, null);
            }
        }

        public Task<ApplicationState> GetApplicationState(RunningApplicationReference appInstanceReference)
        {
            return TaskHelper.ScheduleOnThreadPool(async () =>
            {
                Log.TraceFormat("Procerssing get application state request: {0}", appInstanceReference);

                var reference = appInstanceReference.ApplicationReference;
                var appKey = _applicationMap.MapName(reference);
                if (appKey == "TBNG")
                {
                    Log.Trace("Get Application State was executed for Toolbar NG. Answering without checking");
                    return ApplicationState.Running;
                }

                Log.TraceFormat("Mapped application name {0} to {1}", reference, appKey);

                var appRequest = IsApplicationRunningRequestMessage1.NewBuilder()
                    .SetApplicationKey(appKey)
                    .SetApplicationInstanceId(appInstanceReference.InstanceId ?? String.Empty)
                    .Build();

                // A true answer maps to Running and a false one to Unreachable. A failing client
                // call faults the task instead of yielding Unreachable.
                var result = await _hostSynapseClient.IsApplicationRunning(appRequest).ConfigureAwait(false)
                    ? ApplicationState.Running
                    : ApplicationState.Unreachable;
                Log.TraceFormat("Processed get application state request: {0}. Result: {1}", appInstanceReference,
                    result);

                return result;
            });
        }
    }
}
