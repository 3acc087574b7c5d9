/*
 * Implements the shell's service provider. Entry-point lifecycle events and detail queries go to
 * providers created per call. View open and close events mark the layout as changed, and layout
 * text is stored under one preferences key. LaunchMagnetoDotNetApp finds a cached Magneto app by
 * bundle key and entry point key, then passes its AppKey to LaunchMagnetoApp. LaunchMagnetoApp
 * launches through the injected launch service and returns the app's bundle as the layout setter.
 * Every field is readonly, so the class keeps no state of its own between calls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Synapse.Client;
using GarlaTro.Magneto;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// Forwards shell callbacks to launch, layout and preference services. Most services are
    /// resolved through factories on each call, so every call gets whatever instance the factory
    /// returns at that moment.
    /// </summary>
    internal sealed class DesktopShellOrchestration : IDesktopShellServiceProvider
    {
        /// <summary>
        /// WriteMissionControlLayout and ReadMissionControlLayout both use this one key, so a read
        /// returns the last layout written through this class, or an empty string when none is
        /// stored.
        /// </summary>
        private const string MissionControlLayoutPath = "DesktopShell/GarlaTro/Layout";

        private static readonly ILog Log = LogManager.GetLogger<DesktopShellOrchestration>();
    
        private readonly Func<IDesktopShellLaunchService> _desktopShellLaunchServiceFactory;
        private readonly IDesktopShellBundleRepository _desktopShellBundleRepository;
        private readonly Func<IDesktopShellMetadataProvider> _desktopShellMetadataProviderFactory;
        private readonly Func<IDesktopShellEntryPointDetailsProvider> _desktopShellEntryPointDetailsProviderFactory;
        /// <summary>
        /// This factory is used only by LaunchRelatedApplication, which gets a launch service
        /// instance on each call.
        /// </summary>
        private readonly Func<ILaunchService> _launchServiceFactory;
        private readonly Func<IPreferencesManager> _preferencesManagerFactory;
        private readonly IDesktopShellLayoutService _desktopShellLayoutService;
        /// <summary>
        /// This injected instance is used only by LaunchMagnetoApp, and through it by
        /// LaunchMagnetoDotNetApp. Restore launches therefore always go through the same instance,
        /// while related-app launches use the factory.
        /// </summary>
        private readonly ILaunchService _launchService;
        private readonly IAppsCache _appsCache;
        private readonly ISynapseConnection _synapseConnection;

        /// <summary>
        /// No argument is checked for null. A null dependency only fails when a method that uses it
        /// is called.
        /// </summary>
        public DesktopShellOrchestration(
            Func<IDesktopShellLaunchService> desktopShellLaunchServiceFactory,
            IDesktopShellBundleRepository desktopShellBundleRepository,
            Func<IDesktopShellMetadataProvider> desktopShellMetadataProviderFactory,
            Func<IDesktopShellEntryPointDetailsProvider> desktopShellEntryPointDetailsProviderFactory,
            Func<ILaunchService> launchServiceFactory,
            Func<IPreferencesManager> preferencesManagerFactory,
            IDesktopShellLayoutService desktopShellLayoutService,
            ILaunchService launchService,
            IAppsCache appsCache, 
            ISynapseConnection synapseConnection)
        {
            _desktopShellLaunchServiceFactory = desktopShellLaunchServiceFactory;
            _desktopShellBundleRepository = desktopShellBundleRepository;
            _desktopShellMetadataProviderFactory = desktopShellMetadataProviderFactory;
            _desktopShellEntryPointDetailsProviderFactory = desktopShellEntryPointDetailsProviderFactory;
            _launchServiceFactory = launchServiceFactory;
            _preferencesManagerFactory = preferencesManagerFactory;
            _desktopShellLayoutService = desktopShellLayoutService;
            _launchService = launchService;
            _appsCache = appsCache;
            _synapseConnection = synapseConnection;
        }
        
        /// <summary>
        /// This is read from the connection on each access and not cached, so it reflects whatever
        /// client the connection holds at that moment.
        /// </summary>
        public IMissionControlForAmbassador1Client SynapseClient
        {
            get
            {
                return _synapseConnection.MagnetoClient;
            }
        }

        public IObservable<DesktopShellMetadataDto> GetMetadata()
        {
            IDesktopShellMetadataProvider metadataProvider = _desktopShellMetadataProviderFactory();
            // A new provider is resolved for each call. Its observable is returned without
            // subscribing, so nothing runs until the caller subscribes.
            return metadataProvider.MetadataObservable;
        }

        public IObservable<DesktopShellProgressDto> OnEntryPointLaunching(DesktopShellEntryPointLaunchingEventDto launchingEvent)
        {
            Log.InfoFormat("OnEntryPointLaunching: {0}", launchingEvent);
            // The launch service's progress observable is returned as is. This method adds no
            // buffering or scheduling.
            return _desktopShellLaunchServiceFactory().OnEntryPointLaunching(launchingEvent);
        }

        public void OnEntryPointLaunched(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance)
        {
            Log.InfoFormat("OnEntryPointLaunched: {0}", applicationEntryPointInstance);
            _desktopShellLaunchServiceFactory().OnEntryPointLaunched(applicationEntryPointInstance);
        }

        public void OnEntryPointLaunchFailed(DesktopShellEntryPointLaunchFailedEventDto launchFailedEvent)
        {
            Log.InfoFormat("OnEntryPointLaunchFailed: {0}", launchFailedEvent);
            _desktopShellLaunchServiceFactory().OnEntryPointLaunchFailed(launchFailedEvent);
        }

        public void OnEntryPointClosed(DesktopShellEntryPointClosedEventDto closedEvent)
        {
            Log.InfoFormat("OnEntryPointClosed: {0}", closedEvent);
            _desktopShellLaunchServiceFactory().OnEntryPointClosed(closedEvent);
        }

        public Task<DesktopShellEntryPointDetailsDto> GetEntryPointDetails(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance)
        {
            Log.InfoFormat("GetEntryPointDetails: {0}", applicationEntryPointInstance);
            // The provider runs synchronously before Task.FromResult. An exception from it is
            // therefore thrown from this call and does not fault a returned task.
            return Task.FromResult(_desktopShellEntryPointDetailsProviderFactory().GetEntryPointDetails(applicationEntryPointInstance));
        }

        public void OnOpenView(DesktopShellOpenViewEventDto openViewEvent)
        {
            Log.InfoFormat("OnOpenView: {0}", openViewEvent);
            // A view reopened from storage already matches the saved layout. Notifying here would
            // mark the layout as changed during a restore.
            if (openViewEvent.Reason == DesktopShellOpenReason.Layout)
            {
                // no need to notify, it is restoring from stored close event
                return;
            }
            // Every reason other than Layout, such as a user opening a view, marks the layout as
            // changed.
            _desktopShellLayoutService.NotifyLayoutWindowsChanged();
        }

        public void OnCloseView(DesktopShellCloseViewEventDto closeViewEvent)
        {
            Log.InfoFormat("OnCloseView: {0}", closeViewEvent);
            // Closing is not filtered by reason, so every close marks the layout as changed,
            // including closes during teardown.
            _desktopShellLayoutService.NotifyLayoutWindowsChanged();
        }

        public async Task CloseApplication(DesktopShellApplicationInstanceDto appInstance)
        {
            Log.InfoFormat("CloseApplication: {0}", appInstance);
            // The close is awaited, so a failure in the repository reaches the shell's caller.
            await _desktopShellBundleRepository.CloseInstance(appInstance).ConfigureAwait(false);
        }

        public Task<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> GetRelatedApplications(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance)
        {
            Log.InfoFormat("GetRelatedApplications: {0}", applicationEntryPointInstance);
            // As in GetEntryPointDetails, the lookup runs synchronously, and its exceptions throw
            // from the call rather than faulting a task.
            return Task.FromResult(_desktopShellEntryPointDetailsProviderFactory().GetRelatedApplications(applicationEntryPointInstance));
        }

        public Task LaunchRelatedApplication(string appKey)
        {
            Log.InfoFormat("LaunchRelatedApplication: {0}", appKey);
            // The task is returned without awaiting. The MagnetoRelatedApp referrer sets these
            // launches apart from restore launches, which use RestoreLayout.
            return _launchServiceFactory().LaunchApp(appKey, new LaunchParameters(LaunchReferrer.MagnetoRelatedApp));
        }

        public async Task WriteMissionControlLayout(string layout)
        {
            // layout may be null. Length is then logged as 0, and null is passed on to preferences
            // unchanged.
            var length = layout?.Length ?? 0;
            // The length worked out above is logged together with the layout text passed through
            // TruncateLongString(50).
            Log.Debug($"Saving to user preferences by key {MissionControlLayoutPath} data ({length} characters):\n{layout.TruncateLongString(50)}");
            // A new preferences manager is resolved for each write. The layout string is stored
            // unchanged under the fixed key.
            await _preferencesManagerFactory().WriteValueAsync(MissionControlLayoutPath, layout);
            Log.DebugFormat($"Saved to user preferences {length} characters by key {MissionControlLayoutPath}");
        }

        public async Task<string> ReadMissionControlLayout()
        {
            Log.DebugFormat("Loading from user preferences by key {0}", MissionControlLayoutPath);
            // A missing preference is returned as an empty string, so callers never receive null.
            var layout = await _preferencesManagerFactory().GetValueAsync<string>(MissionControlLayoutPath) ?? string.Empty;
            // The layout is non-null here because of the empty-string fallback, so reading Length
            // cannot throw.
            Log.Debug($"Loaded from user preferences by key {MissionControlLayoutPath} data ({layout.Length} characters):\n{layout.TruncateLongString(50)}");
            return layout;
        }

        public async Task<IAmbassadorLayoutSetter> LaunchMagnetoApp(
            string appKey,
            string appInstanceId,
            string interopAppInstanceId,
            UiKey areaId,
            string innerLayout = null,
            Task legacyLayoutLoading = null)
        {
            Log.Info($"Starting app '{appKey}' in workspace area '{appInstanceId}'");
            // When the area id equals the instance id, the layout comes from an older format; this
            // is only logged and the launch goes on.
            if (string.Equals(areaId.ToString(), appInstanceId, StringComparison.OrdinalIgnoreCase))
            {
                Log.Error($"Unable to migrate layout from WinADK version less than 17.0");
            }
            // The referrer is always RestoreLayout for this method, including the calls that come
            // from LaunchMagnetoDotNetApp.
            var launchRef = LaunchReferrer.RestoreLayout;
            // Only appInstanceId, interopAppInstanceId and innerLayout reach the launch service.
            // areaId is used only in the older-format check above.
            var shellLaunchParameters = new LaunchParameters(launchRef, appInstanceId: appInstanceId, interopAppInstanceId: interopAppInstanceId, providedInnerLayout: innerLayout);
            var app = await _launchService.LaunchApp(appKey, shellLaunchParameters);
            // A plain cast would throw for a non-Magneto app. The as-cast turns that case, and a
            // null app, into the warning branch below.
            var magnetoApp = app as IMagnetoRunningApplication;
            if (magnetoApp == null)
            {
                // app may be null here. A launched app that is not a Magneto app gives null and
                // no layout setter.
                Log.Warn($"Unexpected type of launched app {app?.GetType().Name}");
                return null;
            }
            // The running app's Bundle is returned as the setter the caller uses to apply its
            // layout.
            return magnetoApp.Bundle;
        }

        public async Task<IAmbassadorLayoutSetter> LaunchMagnetoDotNetApp(UiKey entryPointId, string appInstanceId, string interopAppInstanceId, UiKey areaId, string bundleKey, string innerLayout = null, Task legacyLayoutLoading = null)
        {
            // Compared with ==, this string must match CalculatedEntryPointKey exactly, including
            // case. This differs from the case-insensitive area check in LaunchMagnetoApp.
            var entryPointKey = entryPointId.ToString();
            // Matches on both the bundle key and the computed entry point key, using the first
            // match. If nothing matches, the method throws instead of returning null.
            // legacyLayoutLoading is not passed on.
            var app = _appsCache.AllApps.OfType<IMagnetoApp>().FirstOrDefault(x => x.MagnetoAppLaunchDetails.BundleAppKey == bundleKey && x.MagnetoAppLaunchDetails.CalculatedEntryPointKey == entryPointKey);
            if (app == null)
            {
                throw new InvalidOperationException($"Failed to find Magneto app with entryPointKey='{entryPointKey}' and bundleKey='{bundleKey}'");
            }
            // The cached app's own AppKey is used for the launch. For example, bundleKey "B" and
            // an entry point that prints as "E" select the first cached Magneto app with those two
            // values, and that app's AppKey is launched. innerLayout is passed on, but
            // legacyLayoutLoading is not.
            return await LaunchMagnetoApp(app.AppKey, appInstanceId, interopAppInstanceId, areaId, innerLayout);
        }

    }
}
