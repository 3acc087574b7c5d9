/*
 * Watches the cached manifest app and, each time its version changes, loads that manifest,
 * pre-downloads its packages on the thread pool and reports that a restart can pick them up. Work
 * starts only after the toolbar has started: preferences are read once, the cached app is checked
 * at once, and later cache updates go through the same OnAppUpdated path. Each version change
 * cancels the preload still running for an earlier version. _sync guards the current version, the
 * cancellation source and the last restart settings, and results for a version that has since been
 * superseded are not published.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.Update;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Model.FeatureBranchService;

namespace BrariVan.Toolbar.Model.ToolbarUpdater;

/// <summary>
/// The service is responsible for downloading toolbar updates in background.
/// Normally Toolbar updates itself by detecting new version in manifest during the Toolbar startup and performing update before showing up the Toolbar itself.
/// This service downloads new Toolbar version during the running Toolbar session if new version available.
/// 
/// Service explains:
/// 1. Monitors new version of tbng_manifest app in local apps cache (beware: always test targetManifest.Version, not app version).
/// 2. If new manifest version available and background download is not disabled by preferences, downloads the packages specified for preloading.
/// 3. Marks Toolbar for restart by raising <see cref="IBackgroundUpdateNotifications.RestartRequired"/>.
/// 4. Saves the new manifest as the updated manifest.
/// </summary>
[ManualRegistration]
[SuppressMessage("ReSharper", "LocalVariableHidesMember")]
internal sealed class BackgroundUpdateService : IBackgroundUpdateNotifications, IToolbarApplicationService
{
    /// <summary>
    /// Initialized with an empty handler so it can be raised without a null check.
    /// </summary>
    public event Action<ToolbarRestartSettings> RestartRequired = _ => { };

    public BackgroundUpdateService(IAppsCache appsCache, ITimedTaskFactory timedTaskFactory, IToolbarContext toolbarContext, ICommandLineArguments commandLineArguments, Func<IToolbarComponentManifestServiceClient> manifestServiceClientFactory, Func<IBackgroundUpdateDownloader> backgroundUpdateDownloaderFactory, ILocalToolbarComponentManifestCache manifestCache, IAutoUpdatePreferencesProvider autoUpdatePreferencesProvider, IToolbarVersionProvider toolbarVersionProvider, IFeatureBranchService featureBranchService)
    {
        _appsCache = appsCache;
        _timedTaskFactory = timedTaskFactory;
        _toolbarContext = toolbarContext;
        _commandLineArguments = commandLineArguments;
        _manifestServiceClientFactory = manifestServiceClientFactory;
        _backgroundUpdateDownloaderFactory = backgroundUpdateDownloaderFactory;
        _manifestCache = manifestCache;
        _autoUpdatePreferencesProvider = autoUpdatePreferencesProvider;
        _toolbarVersionProvider = toolbarVersionProvider;
        _featureBranchService = featureBranchService;
    }

    /// <summary>
    /// Gives the settings of the last published preload, or false with null before any exists; the
    /// lock keeps the read consistent with writes from thread-pool runs.
    /// </summary>
    public bool IsRestartRequired(out ToolbarRestartSettings? restartSettings)
    {
        lock (_sync)
        {
            restartSettings = _lastToolbarRestartSettings;
            return restartSettings != null;
        }
    }

    /// <summary>
    /// When either update switch is set, nothing is subscribed and the service stays idle for the
    /// whole session.
    /// </summary>
    public Task Initialize()
    {
        if (_commandLineArguments.DisableUpdate || _commandLineArguments.DisableBackgroundUpdate)
        {
            Log.WarnFormat("Skipping initializing background updates because command-line argument /{0} or /{1} provided", nameof(ICommandLineArguments.DisableUpdate), nameof(ICommandLineArguments.DisableBackgroundUpdate));
        }
        else
        {
            _toolbarContext.ToolbarStarted += OnToolbarStarted;
        }

        return TaskHelper.CompletedTask;
    }

    private async void OnToolbarStarted() // beware: async void method, do not throw and do not allow to do so
    {
        try
        {
            // Unsubscribing first makes the startup work run at most once, even if ToolbarStarted
            // is raised again.
            _toolbarContext.ToolbarStarted -= OnToolbarStarted;

            try
            {
                _autoUpdatePreferences = await _autoUpdatePreferencesProvider.GetAutoUpdatePreferences().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // This failure is not fatal; startup continues with the preferences instance
                // already held in the field.
                Log.ErrorFormat("Exception while retrieving auto-update preferences. Using default preferences instead", ex);
            }
            Log.InfoFormat("Auto-update preferences: {0}", _autoUpdatePreferences);

            // The app already in the cache is handled before subscribing to UpdatedApp, so a
            // manifest that arrived before startup is not missed.
            var app = _appsCache.GetAppOrNull("tbng_manifest");
            if (app != null)
            {
                OnAppUpdated(app);
            }
            else
            {
                Log.WarnFormat("Manifest app {0} not found in cache on background update initialization", "tbng_manifest");
            }

            _appsCache.UpdatedApp += OnAppUpdated;
        }
        catch (Exception ex)
        {
            Log.ErrorFormat("Failed to initialize background updates", ex);
        }
    }

    /// <summary>
    /// Called directly from OnToolbarStarted and as the UpdatedApp handler; the download itself is
    /// handed to the thread pool, so this returns quickly.
    /// </summary>
    private void OnAppUpdated(IToolbarApp app) // do not throw and do not allow to do so
    {
        // Only the manifest app is acted on; updates for any other app return here.
        if (string.Equals(app.AppKey, "tbng_manifest", StringComparison.InvariantCulture) == false)
        {
            return;
        }
        
        var newManifestVersion = GetActualManifestVersion(app);

        lock (_sync)
        {
            // A repeated notification for the same version, including the fallback value from
            // GetActualManifestVersion, returns here without restarting the preload.
            if (string.Equals(newManifestVersion, _currentManifestVersion, StringComparison.InvariantCulture))
            {
                return;
            }

            Log.InfoFormat("Manifest version changed from {0} to {1}. Starting pre-loading of the specified packages.", _currentManifestVersion, newManifestVersion);

            _currentManifestVersion = newManifestVersion;
            // Cancelling the old source stops an earlier preload that is still waiting or
            // downloading, so only the newest version proceeds; a fresh source is then made for
            // this run.
            _currentPreloadCancellation.Cancel();
            _currentPreloadCancellation = new CancellationTokenSource();

            TaskHelper.RunOnThreadPool(() => OnManifestChanged(newManifestVersion, _currentPreloadCancellation.Token));
        }
    }

    private string GetActualManifestVersion(IToolbarApp app)
    {
        // Without a feature branch, the app version is the manifest version. With one, the version
        // comes from the app's package locations; when none is found, the current version is
        // returned, which OnAppUpdated treats as no change.
        if (string.IsNullOrEmpty(_featureBranchService.CurrentFeatureBranch))
        {
            return app.Version;
        }

        var manifestApp = app as IPackagedApp;
        return _featureBranchService.GetFeatureBranchManifestVersion(manifestApp.PackageLocations) ?? _currentManifestVersion;
    }

    private async Task OnManifestChanged(string newManifestVersion, CancellationToken cancellationToken)
    {
        try
        {
            var manifestServiceClient = _manifestServiceClientFactory();
            IToolbarComponentManifestDto? newManifest = await manifestServiceClient.LoadManifest(newManifestVersion, cancellationToken).ConfigureAwait(false);
            
            // A missing manifest ends the run after logging and leaves the restart state
            // untouched.
            if (newManifest == null)
            {
                Log.ErrorFormat("New manifest version {0} specified in tbng_manifest app not found on Data Service", newManifestVersion);
                return;
            }

            ToolbarRestartSettings? restartSettings = await DownloadUpdateInBackground(newManifest, cancellationToken).ConfigureAwait(false);

            if (restartSettings != null)
            {
                lock (_sync)
                {
                    // Re-initialize last toolbar restart settings only if manifest hasn't changed after downloading of the previous one
                    if (string.Equals(newManifest.Version.ToString(), _currentManifestVersion, StringComparison.InvariantCulture))
                    {
                        _lastToolbarRestartSettings = restartSettings;
                        RestartRequired(restartSettings);
                    }
                }

                // The updated manifest is saved whenever settings came back, even when a newer
                // version arrived meanwhile and the event was not raised.
                _manifestCache.SaveUpdatedManifest(newManifest);
            }
        }
        catch (Exception ex)
        {
            Log.ErrorFormat("Exception while pre-loading manifest version {0}", ex, newManifestVersion);
        }
    }

    [SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
    private async Task<ToolbarRestartSettings?> DownloadUpdateInBackground(IToolbarComponentManifestDto newManifest, CancellationToken cancellationToken)
    {
        // When background download is turned off, or the manifest lists no packages, settings with
        // UseNewFolder false are returned. The caller still records the version and raises
        // RestartRequired, though nothing was copied.
        if (_autoUpdatePreferences.DisableBackgroundUpdateDownload)
        {
            Log.InfoFormat("Skipping downloading new packages defined in manifest version {0} because preference {1} set to 'true'", newManifest.Version, nameof(AutoUpdatePreferences.DisableBackgroundUpdateDownload));
            return new ToolbarRestartSettings(false, newManifest.Version.ToString());
        }
        
        if (newManifest.UpdatePreloadInfo?.PackagesToPreload == null)
        {
            // potential warning: client in background update doesn't define new packages, client will found new packages on next restart
            Log.WarnFormat("Skipping downloading new packages for manifest version {0} because there is no packages specified for preloading", newManifest.Version);
            return new ToolbarRestartSettings(false, newManifest.Version.ToString());
        }
        
        // The pause comes before the downloader is created, so a cancellation during the wait
        // skips downloading entirely.
        await PauseBeforeDownloading(newManifest.Version, cancellationToken).ConfigureAwait(false);

        var backgroundUpdateDownloader = _backgroundUpdateDownloaderFactory();
        return await backgroundUpdateDownloader.DownloadUpdate(newManifest, cancellationToken).ConfigureAwait(false);
    }

    private async Task PauseBeforeDownloading(Version manifestVersion, CancellationToken cancellationToken)
    {
        var (minDelay, maxDelay) = (_autoUpdatePreferences.MinDelayBeforeBackgroundUpdateInMinutes, _autoUpdatePreferences.MaxDelayBeforeBackgroundUpdateInMinutes);
        // Random.Next(n) yields 0 to n-1, so with a minimum of 5 and a maximum of 20 the delay is
        // 5 to 19 whole minutes. A maximum at or below the minimum gives exactly the minimum, and
        // both at zero gives no wait.
        var randomDelayInMinutes = minDelay + new Random().Next(Math.Max(0, maxDelay - minDelay));
        var delay = TimeSpan.FromMinutes(randomDelayInMinutes);
        if (delay.TotalMinutes > 0) // if max delay = 0, skip delay at all
        {
            Log.InfoFormat("Waiting {0} minutes before starting downloading packages for manifest version {1}", delay.TotalMinutes, manifestVersion);
            await _timedTaskFactory.Delay(delay, cancellationToken).ConfigureAwait(false);
        }
    }

    private static readonly ILog Log = LogManager.GetLogger<BackgroundUpdateService>();
    private static readonly TimeSpan[] DownloadRetryDelays = new TimeSpan[] { TimeSpan.FromSeconds(1), TimeSpan.FromMinutes(1), TimeSpan.FromHours(1) };

    private readonly IAppsCache _appsCache;
    private readonly Func<IToolbarComponentManifestServiceClient> _manifestServiceClientFactory;
    private readonly ITimedTaskFactory _timedTaskFactory;
    private readonly IToolbarContext _toolbarContext;
    private readonly ICommandLineArguments _commandLineArguments;
    private readonly IAutoUpdatePreferencesProvider _autoUpdatePreferencesProvider;
    private readonly IToolbarVersionProvider _toolbarVersionProvider;
    private readonly Func<IBackgroundUpdateDownloader> _backgroundUpdateDownloaderFactory;
    private readonly ILocalToolbarComponentManifestCache _manifestCache;
    private readonly IFeatureBranchService _featureBranchService;

    /// <summary>
    /// Set once a preload for the current version has completed; read by IsRestartRequired.
    /// </summary>
    private ToolbarRestartSettings? _lastToolbarRestartSettings;
    /// <summary>
    /// Version whose preload is running or done; null until the first manifest app is seen.
    /// </summary>
    private string? _currentManifestVersion;
    private readonly object _sync = new object();
    /// <summary>
    /// Replaced on every version change, after the previous instance has been cancelled.
    /// </summary>
    private CancellationTokenSource _currentPreloadCancellation = new CancellationTokenSource();
    private AutoUpdatePreferences _autoUpdatePreferences = new AutoUpdatePreferences(); // default if exception
}
