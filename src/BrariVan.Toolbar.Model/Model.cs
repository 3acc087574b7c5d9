/*
 * Registers the toolbar model's services with Autofac and keeps the toolbar's lifetime record in
 * persisted settings. On Initialize, ToolbarLifeTimeService first caches the previous session's
 * lifetime settings and then resets the stored copy to default. When the toolbar context raises
 * ToolbarStarted, it starts an uptime stopwatch and a periodic timer that keeps pushing CloseDate
 * forward. It also writes fresh session values, with Crushed set to true. On close or crash it
 * stops the timer and writes the reason, close date and crash flag. It then rewrites the flag and
 * sends a closed event to MIS in parallel, and clears ShouldReportEvent only when that send
 * succeeds.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.ApplicationsServices;
using BrariVan.Toolbar.Model.Autostart;
using BrariVan.Toolbar.Model.LogViewer;
using BrariVan.Toolbar.Model.Monitoring;
using BrariVan.Toolbar.Model.Proxy;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using BrariVan.Toolbar.Model.UserActions;
using BrariVan.Toolbar.Model.WebSocket;

namespace BrariVan.Toolbar.Model
{
  public class ModelAutofacModule : ToolbarAutofacModule
  {
    protected override void Load(ContainerBuilder builder)
    {
      base.Load(builder);
      
      // One ToolbarStatistics instance backs both the reader and the recorder interface, so
      // anything recorded is visible to readers.
      builder.RegisterType<ToolbarStatistics>()
        .As<IToolbarStatisticsReader>()
        .As<IToolbarStatisticsRecorder>()
        .SingleInstance();
      
      builder.RegisterType<SystemUtilizationMonitor>()
        .As<ISystemUtilizationMonitor>()
        .SingleInstance();

      builder.RegisterType<SystemUtilizationSettingsReader>()
        .As<ISystemUtilizationSettingsReader>()
        .SingleInstance();

      // Types registered without SingleInstance use Autofac's default per-dependency lifetime, so
      // each resolve gets a new instance.
      builder.RegisterType<WebSocketChecker>()
        .As<IWebSocketChecker>();

      builder.RegisterType<InstallDirectoryBrowser>()
        .As<IInstallDirectoryBrowser>();
      
      builder.RegisterType<ProxySettingsRepository>()
        .As<IProxySettingsRepository>();

      builder.RegisterType<BackgroundUpdateDownloader>()
        .As<IBackgroundUpdateDownloader>();

      builder.RegisterType<BackgroundUpdateChecker>()
        .As<IBackgroundUpdateChecker>();

      builder.RegisterType<GradualUpdateChecker>()
        .As<IGradualUpdateChecker>();

      builder.RegisterType<AutostartService>()
        .As<IAutostartService>()
        .SingleInstance();

      builder.RegisterType<CustomSendLogsActionsHandler>()
        .As<ICustomSendLogsActionsHandler>()
        .SingleInstance();

      // Several types are registered as IToolbarApplicationService; resolving an enumerable of
      // that interface returns all of them.
      builder.RegisterType<MissionControlController>()
        .As<IToolbarApplicationService>()
        .SingleInstance();

      builder.RegisterType<ReloginSchedulerService>()
        .As<IToolbarApplicationService>()
        .SingleInstance();

      builder.RegisterType<SaveLocalAppUpdatesOnShutdownService>()
        .As<IToolbarApplicationService>()
        .SingleInstance();
      
      builder.RegisterType<BackgroundUpdateService>()
        .As<IToolbarApplicationService>()
        .As<IBackgroundUpdateNotifications>()
        .SingleInstance();
      
      builder.RegisterType<UserActionsService>()
        .As<IToolbarApplicationService>()
        .SingleInstance();
      
      // Being a single instance shared by both interfaces, the service that Initialize filled is
      // the same one that later receives the shutdown reports.
      builder.RegisterType<ToolbarLifeTimeService>()
        .As<IToolbarApplicationService>()
        .As<IToolbarLifeTimeService>()
        .SingleInstance();
      
      builder.RegisterType<RamWatcherSettingProvider>()
        .As<IRamWatcherSettingProvider>()
        .SingleInstance();
    }
  }
  
  [ManualRegistration]
  internal class ToolbarLifeTimeService : IToolbarLifeTimeService, IToolbarApplicationService, IDisposable
  {
    private static readonly ILog Log = LogManager.GetLogger<ToolbarLifeTimeService>();
    /// <summary>
    /// Used both as the timer period and as how far ahead each tick moves CloseDate, e.g. a tick at
    /// 12:00:00 UTC stores 12:03:19 UTC.
    /// </summary>
    private static readonly TimeSpan ProlongateFrequency = TimeSpan.FromSeconds(199);
    private readonly IMISServiceClient _misService;
    private readonly IToolbarContext _toolbarContext;
    private readonly ISettingsProvider _settingsProvider;
    private readonly Stopwatch _upTime = new Stopwatch();
    private Timer _timer;
    /// <summary>
    /// Null until Initialize or GetPreviousSettings loads it from the settings provider.
    /// </summary>
    private ToolbarLifetimeSettings? _previousLifeTimeSettings;

    public ToolbarLifeTimeService(
      IMISServiceClient misService,
      IToolbarContext toolbarContext,
      ISettingsProvider settingsProvider)
    {
      _misService = misService;
      _toolbarContext = toolbarContext;
      _settingsProvider = settingsProvider;
      
      // Built with no due time, so the timer does not fire until OnToolbarStarted schedules it;
      // each tick starts a CloseDate update without waiting for it.
      _timer = new Timer(
        _ => UpdateLifeTimeSettings((ref ToolbarLifetimeSettings settings) =>
        {
          settings.CloseDate = DateTime.UtcNow.Add(ProlongateFrequency);
        }));
    }


    public async Task Initialize()
    {
      _toolbarContext.ToolbarStarted += OnToolbarStarted;
      // The read must come before the reset on the next line, or the previous session's values
      // would be lost.
      _previousLifeTimeSettings = await _settingsProvider.GetSettingsAsync<ToolbarLifetimeSettings>();
      await _settingsProvider.UpdateSettings<ToolbarLifetimeSettings>(lts => default);
    }
    
    public Task ReportToolbarClosed(ShutdownReason shutdownReason)
    {
      return ReportToolbarClosedInternal(shutdownReason);
    }

    public Task ReportToolbarCrashed(ShutdownReason shutdownReason)
    {
      return ReportToolbarClosedInternal(shutdownReason, gracefully: false);
    }

    public Task PersistShutdownReason(ShutdownReason shutdownReason)
    {
      // Writes only the reason on the thread pool; it sets no close date and sends no MIS event.
      return Foundation.TaskHelper.ScheduleOnThreadPool(() => PopulateShutdownReasonInternal(shutdownReason));
    }

    public async Task<IToolbarLifetimeSettings> GetPreviousSettings()
    {
      // If this runs before Initialize, the currently stored settings are read and cached, and
      // Initialize will then reuse that cache.
      if (!_previousLifeTimeSettings.HasValue)
        _previousLifeTimeSettings = await _settingsProvider.GetSettingsAsync<ToolbarLifetimeSettings>();
      
      return _previousLifeTimeSettings.Value;
    }

    private async Task ReportToolbarClosedInternal(ShutdownReason shutdownReason, bool gracefully = true)
    {
      // Stopped first so the reported uptime excludes the time spent saving settings and
      // contacting MIS.
      _upTime.Stop();
      var upTimeMs = _upTime.ElapsedMilliseconds;
      // Disabling the timer stops a later tick from overwriting the CloseDate written just below.
      _timer.Change(-1, -1);

      await UpdateLifeTimeSettings((ref ToolbarLifetimeSettings settings) =>
      {
        settings.ShutdownReason = shutdownReason;
        settings.CloseDate = DateTime.UtcNow;
        settings.Crushed = !gracefully;
      });
      
      // Both run on the thread pool, and the call completes only when both have finished.
      await Foundation.TaskHelper.WhenAll(
        Foundation.TaskHelper.ScheduleOnThreadPool(() => PersistIsRunningFlag(shutdownReason, gracefully)),
        Foundation.TaskHelper.ScheduleOnThreadPool(() => SendMisEvent(shutdownReason, upTimeMs, gracefully))
      );
    }

    private async Task PersistIsRunningFlag(ShutdownReason shutdownReason, bool gracefully)
    {
      Log.InfoFormat($"Persisting shutdown reason {shutdownReason} is gracefully {gracefully} to Toolbar lifetime settings");
      await UpdateLifeTimeSettings((ref ToolbarLifetimeSettings settings) =>
      {
        settings.ShutdownReason = shutdownReason;
        settings.Crushed = !gracefully;
      });
    }

    private async Task PopulateShutdownReasonInternal(ShutdownReason shutdownReason)
    {
      Log.Info($"Persisting ShutdownReason={shutdownReason} to Toolbar settings");
      await UpdateLifeTimeSettings(
        (ref ToolbarLifetimeSettings lts) => { lts.ShutdownReason = shutdownReason; });
    }

    private async Task SendMisEvent(ShutdownReason shutdownReason, long upTimeMs, bool gracefully = true)
    {
      Log.InfoFormat("Sending 'closed' event to MIS");
      // The model's ShutdownReason is cast by its underlying value to the analytic enum.
      var isSucceed = await _misService
        .RegisterToolbarClosed(upTimeMs, (DataAccess.Analytic.ShutdownReason)shutdownReason, gracefully);
      
      // On failure ShouldReportEvent keeps the true value written at startup.
      if (isSucceed)
        await UpdateLifeTimeSettings(
          (ref ToolbarLifetimeSettings lts) => lts.ShouldReportEvent = false);
    }

    private void OnToolbarStarted()
    {
      _upTime.Start();
      // The first tick comes 199 seconds after start, then every 199 seconds.
      _timer.Change(ProlongateFrequency, ProlongateFrequency);
      // Runs without being awaited; a failure is only logged with the given message.
      Foundation.TaskHelper.IgnoreAwait(InitializeSettings(DateTime.Now), Log, "Failed to reset settings");
    }
    
    /// <summary>
    /// Every write goes through the settings provider with an updater that edits the settings
    /// struct by reference.
    /// </summary>
    private Task UpdateLifeTimeSettings(ActionRef<ToolbarLifetimeSettings> updater)
    {
      return _settingsProvider.UpdateSettings(updater);
    }
    
    private Task InitializeSettings(DateTime starTime)
    {
      return UpdateLifeTimeSettings(
        (ref ToolbarLifetimeSettings lts) =>
      {
        lts.ShutdownReason = default;
        lts.StartTime = starTime;
        // The session reads as crashed until a close or crash report writes Crushed as the inverse
        // of gracefully.
        lts.Crushed = true;
        lts.SessionId = _toolbarContext.ToolbarSessionId;
        lts.ShouldReportEvent = true;
        lts.CloseDate = DateTime.Now;
      });
    }

    public void Dispose()
    {
      // Swapping the field with null means a second Dispose gets null and disposes nothing.
      Interlocked.Exchange(ref _timer, null)?.Dispose();
    }
  }
}
