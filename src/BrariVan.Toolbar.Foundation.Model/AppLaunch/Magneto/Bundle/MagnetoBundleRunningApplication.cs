/*
 * Tracks one running bundle process and the entry points launched inside it. Initialize supplies
 * the process, the Synapse ambassador proxy and the WCF client that the other members use, and it
 * hooks process exit to OnApplicationClosed. LaunchEntryPoint registers each entry point by
 * correlation id. The ambassador then reports opened and closed component views through the
 * IMagnetoAmbassadorConsumer callbacks, which keep a list of view keys per correlation id under a
 * lock. An entry point is removed and told it closed when its last view closes or the process
 * exits. Closing the bundle closes every entry point, then asks the ambassador to shut down and
 * kills the process if that throws.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Shell.Contracts.Modularity;

using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Events;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Synapse.Client.Consume;
using BrariVan.Toolbar.Synapse.Client.Provide;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle.Wcf;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    internal sealed class MagnetoBundleRunningApplication : RunningApplicationBase, IMagnetoBundleRunningApplication, IMagnetoAmbassadorConsumer
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoBundleRunningApplication>();

        /// <summary>
        /// Null until Initialize runs, so ProcessId and Process are null before then.
        /// </summary>
        private IProcess _process;

        /// <summary>
        /// Handlers attach to _applicationClosedEvent, which OnApplicationClosed sets when the
        /// process exits.
        /// </summary>
        public override event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed
        {
            add => _applicationClosedEvent.ValueChanged += value;
            remove => _applicationClosedEvent.ValueChanged -= value;
        }

        public override int? ProcessId => _process?.Id;

        public override IProcess Process => _process;

        /// <summary>
        /// The Synapse proxy carries every ambassador call except LaunchEntryPoint, which prefers
        /// the WCF client when IsAvailable returns true.
        /// </summary>
        private IMagnetoAmbassadorProxy _synapseAmbassadorProxy;
        private IMagnetoAmbassadorClient _wcfAmbassadorClient;

        private readonly IAppsCache _appsCache;
        private readonly ILaunchService _launchService;
        private readonly IMagnetoViewInnerLayoutFormatter _innerLayoutFormatter;

        /// <summary>
        /// Set by OnApplicationClosed after process exit; DoCloseApplication and
        /// OnApplicationClosed return early once it is true.
        /// </summary>
        private volatile bool _closed;

        /// <summary>
        /// Correlation id to the component view keys opened for it, in open order;
        /// BringEntryPointToFront uses the first key. Every access holds _componentsLock.
        /// </summary>
        private readonly Dictionary<string, List<string>> _components = new Dictionary<string, List<string>>();

        private readonly object _componentsLock = new object();

        /// <summary>
        /// Entry points keyed by the AppInstanceId of their launch message, which doubles as the
        /// correlation id sent to the ambassador.
        /// </summary>
        private readonly ConcurrentDictionary<string, IMagnetoRunningApplication> _correlationIdToRunningApp = new ConcurrentDictionary<string, IMagnetoRunningApplication>();

        private readonly ReplayEvent<IRunningApplication, ApplicationClosedEventArgs> _applicationClosedEvent = new ReplayEvent<IRunningApplication, ApplicationClosedEventArgs>();

        public MagnetoBundleRunningApplication(
            IMagnetoBundleAppLaunchMessage launchMessage,
            IAppsCache appsCache,
            ILaunchService launchService,
            IMagnetoViewInnerLayoutFormatter innerLayoutFormatter) : base(launchMessage)
        {
            _appsCache = appsCache;
            _launchService = launchService;
            _innerLayoutFormatter = innerLayoutFormatter;
        }

        /// <summary>
        /// Does nothing for the bundle as a whole; single entry points are raised through
        /// BringEntryPointToFront.
        /// </summary>
        public override void BringToFront()
        {
        }

        protected override async Task DoCloseApplication(AppClosingReason reason)
        {
            Log.Info($"{LaunchMessage.AppInstanceId}: Close bundle");

            if (_closed)
            {
                Log.Info($"{LaunchMessage.AppInstanceId}: already closed");
                return;
            }

            // Entry-point failures are logged and swallowed so the ambassador shutdown below still
            // runs.
            await TaskHelper.LogAndIgnoreExceptions(
                    CloseAllEntryPoints(reason),
                    Log,
                    $"{LaunchMessage.AppInstanceId}: Failed to close entry points");

            // If Shutdown throws, the process is killed only while it is still running; otherwise
            // the exception is dropped without logging.
            try
            {
                await _synapseAmbassadorProxy.Shutdown();
            }
            catch (Exception x)
            {
                if (_process != null && !_process.HasExited)
                {
                    Log.Error($"{LaunchMessage.AppInstanceId}: Failed to shutdown ambassador. Kill bundle process {_process.Id}", x);
                    _process.Kill();
                }
            }
        }

        private async Task CloseAllEntryPoints(AppClosingReason reason)
        {
            // Each close is wrapped separately, so one failing entry point neither faults WhenAll
            // nor stops the others from closing.
            await TaskHelper.WhenAll(
                _correlationIdToRunningApp.Values.Select(x =>
                    TaskHelper.LogAndIgnoreExceptions(
                        x.CloseApplication(reason),
                        Log,
                        $"{LaunchMessage.AppInstanceId}: Failed to close entry point {x.MagnetoAppLaunchMessage.AppInstanceId}")));
        }

        public override void TryReload(ILaunchMessage launchMessage)
        {
        }

        public async Task LaunchEntryPoint(IMagnetoRunningApplication magnetoRunningApplication)
        {
            var magnetoAppLaunchMessage = magnetoRunningApplication.MagnetoAppLaunchMessage;
            var correlationId = magnetoAppLaunchMessage.AppInstanceId;

            Log.Info($"{LaunchMessage.AppInstanceId}: LaunchEntryPoint({correlationId})");

            // Registered before the ambassador is asked, so GetRelatedApps and the close paths can
            // find it as soon as the ambassador knows the id. The indexer replaces an existing
            // entry with the same id.
            _correlationIdToRunningApp[correlationId] = magnetoRunningApplication;

            var innerLayout = _innerLayoutFormatter.FormatInnerLayout(magnetoRunningApplication.MagnetoAppLaunchMessage);

            if (_wcfAmbassadorClient.IsAvailable())
            {
                await _wcfAmbassadorClient.LaunchEntryPoint(
                        UiKey.Create(magnetoAppLaunchMessage.MagnetoAppLaunchDetails.CalculatedEntryPointKey),
                        UiKey.Create(correlationId),
                        innerLayout);
            }
            else
            {
                await _synapseAmbassadorProxy
                    .LaunchEntryPoint(magnetoAppLaunchMessage.MagnetoAppLaunchDetails.CalculatedEntryPointKey, correlationId, innerLayout);
            }
        }

        /// <summary>
        /// Looks up the entry point's views under the lock and raises the first one opened.
        /// Example: views ["v1","v2"] give BringToFront("v1"); an unknown id or an empty list does
        /// nothing.
        /// </summary>
        public async Task BringEntryPointToFront(string entryPointInstanceId)
        {
            Log.Info($"{LaunchMessage.AppInstanceId}: BringEntryPointToFront({entryPointInstanceId})");

            List<string> entryPoints;

            lock (_componentsLock)
            {
                _components.TryGetValue(entryPointInstanceId, out entryPoints);
            }

            var foregroundEntryPoint = entryPoints?.FirstOrDefault();
            if (foregroundEntryPoint != null)
            {
                await _synapseAmbassadorProxy
                    .BringToFront(foregroundEntryPoint);
            }
        }

        public async Task SetComponentLayouts(string[] componentLayouts)
        {
            await _synapseAmbassadorProxy.SetAmbassadorLayouts(componentLayouts);
        }

        public void Initialize(IProcess process, IMagnetoAmbassadorProxy ambassadorProxy, IMagnetoAmbassadorClient wcfAmbassadorClient)
        {
            Log.Info($"{LaunchMessage.AppInstanceId}: Initialize");

            _process = process;

#pragma warning disable 4014
            _process.WaitForExit().ContinueWithSynchronously(exitCodeTask => OnApplicationClosed(exitCodeTask.Result));
#pragma warning restore 4014

            _synapseAmbassadorProxy = ambassadorProxy;
            _wcfAmbassadorClient = wcfAmbassadorClient;
        }

        /// <summary>
        /// Marks the bundle closed, raises ApplicationClosed with reason No and closes every
        /// tracked entry point.
        /// </summary>
        private void OnApplicationClosed(int exitCode)
        {
            if (_closed)
            {
                return;
            }

            _closed = true;

            _applicationClosedEvent.SetValue(this, new ApplicationClosedEventArgs(exitCode, AppClosingReason.No));

            // ConcurrentDictionary.Keys returns a snapshot, so TryCloseRunningApp removing entries
            // does not disturb this loop.
            foreach (var correlationId in _correlationIdToRunningApp.Keys)
            {
                TryCloseRunningApp(correlationId);
            }
        }

        /// <summary>
        /// Removes the view key from the first list that holds it. Example: id X with views
        /// ["a","b"]; closing "a" leaves ["b"], and closing "b" empties the list and closes X. The
        /// break right after is required: TryCloseRunningApp removes X from _components, and
        /// continuing the enumeration would then throw. The lock is re-entered there, which Monitor
        /// allows.
        /// </summary>
        void IMagnetoAmbassadorConsumer.OnCloseComponent(string componentViewKey)
        {
            lock (_componentsLock)
            {
                foreach (var componentsPair in _components)
                {
                    var correlationId = componentsPair.Key;
                    var componentViewKeys = componentsPair.Value;

                    if (componentViewKeys.Remove(componentViewKey))
                    {
                        if (componentViewKeys.Count == 0)
                        {
                            TryCloseRunningApp(correlationId);
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The entry point is notified only if it is still registered, so it is told once even when
        /// both paths close it. Its view list is dropped either way.
        /// </summary>
        private void TryCloseRunningApp(string correlationId)
        {
            if (_correlationIdToRunningApp.TryRemove(correlationId, out var runningApp))
            {
                runningApp.OnEntryPointClosed(AppClosingReason.No);
            }

            lock (_componentsLock)
            {
                _components.Remove(correlationId);
            }
        }

        /// <summary>
        /// Creates the list on the first view for a correlation id; a repeated view key is appended
        /// again.
        /// </summary>
        void IMagnetoAmbassadorConsumer.OnOpenComponent(string componentViewKey, string correlationId)
        {
            lock (_componentsLock)
            {
                if (!_components.TryGetValue(correlationId, out var entryPointComponents))
                {
                    entryPointComponents = new List<string>();
                    _components[correlationId] = entryPointComponents;
                }

                entryPointComponents.Add(componentViewKey);
            }
        }

        Task IMagnetoAmbassadorConsumer.OnOpenWindowComponent(string componentViewKey, string correlationId, IntPtr windowHandle, bool isRestoredFromLayout)
        {
            return TaskHelper.CompletedTask;
        }

        /// <summary>
        /// Returns an empty array for an unknown correlation id; otherwise describes the apps the
        /// cache relates to that entry point's launchable.
        /// </summary>
        RelatedAppDescription[] IMagnetoAmbassadorConsumer.GetRelatedApps(string correlationId)
        {
            Log.Info($"{LaunchMessage.AppInstanceId}: GetRelatedApps({correlationId})");

            if (_correlationIdToRunningApp.TryGetValue(correlationId, out var runningApp))
            {
                return _appsCache.GetRelatedApplications(runningApp.LaunchMessage.Launchable)
                    .Select(app => new RelatedAppDescription(app.DisplayName, app.AppKey, app.ImageData))
                    .ToArray();
            }

            return new RelatedAppDescription[0];
        }

        async Task IMagnetoAmbassadorConsumer.LaunchRelatedApp(string appKey)
        {
            Log.Info($"{LaunchMessage.AppInstanceId}: LaunchRelatedApp({appKey})");
            // Launches by app key through the launch service, with MagnetoRelatedApp as the
            // referrer.
            await _launchService.LaunchApp(appKey, new LaunchParameters(LaunchReferrer.MagnetoRelatedApp, null)).ConfigureAwait(false);
        }
    }
}
