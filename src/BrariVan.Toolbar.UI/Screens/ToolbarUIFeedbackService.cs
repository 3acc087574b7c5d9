/*
 * Exposes toolbar actions and toolbar state to an outside caller by forwarding each call to a
 * service and by turning service events into Rx streams. Most services are held as Lazy and
 * resolved on first use. Initialize attaches the event handlers that feed the subjects, so the
 * streams carry no event-driven values until it has run; only the state stream has a value before
 * then, which is Normal. RestartToolbar and ExitToolbar start their work on the thread pool and
 * return a Task<bool> that completes from the service's confirmation callback.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Core.Activators.Reflection;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection;
using BrariVan.Toolbar.Foundation.UI.Services.Chat;
using BrariVan.Toolbar.Foundation.UI.Services.PasswordServices;
using BrariVan.Toolbar.Foundation.UI.Services.Proxy;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.Autostart;
using BrariVan.Toolbar.Model.RestartService;
using BrariVan.Toolbar.Model.SessionExpiry;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using BrariVan.Toolbar.UI.Framework.MainWindow;
using BrariVan.Toolbar.UI.Screens.SessionExpired;
using BrariVan.Toolbar.UI.Services.SendLogsService;
using BrariVan.Toolbar.UI.Services.SessionExpiry;

namespace BrariVan.Toolbar.UI.Screens
{
	[ManualRegistration]
	internal class ToolbarUIFeedbackService : IToolbarUIFeedbackService
	{
		private static readonly ILog Log = LogManager.GetLogger<IToolbarUIFeedbackService>();
		/// <summary>
		/// Created with no buffer size, so every restart setting received is replayed to each late
		/// subscriber.
		/// </summary>
		private readonly ReplaySubject<ToolbarRestartSettings> _toolbarRestartRequiredSubject = new ReplaySubject<ToolbarRestartSettings>();
		/// <summary>
		/// Buffer of one, so a subscriber that arrives after shutdown has started still receives
		/// the shutdown marker.
		/// </summary>
		private readonly ReplaySubject<string> _toolbarShutdownSubject = new ReplaySubject<string>(1);
		/// <summary>
		/// Starts at Normal, and a new subscriber immediately gets the current state.
		/// </summary>
		private readonly BehaviorSubject<ToolbarState> _toolbarStateSubject = new BehaviorSubject<ToolbarState>(ToolbarState.Normal);
		/// <summary>
		/// Replays only the values pushed within the last three minutes, so a subscriber joining
		/// later sees recent app logins but not older ones.
		/// </summary>
		private readonly ReplaySubject<AppLastLoginInfo> _appLastLoginInfoSubject = new ReplaySubject<AppLastLoginInfo>(3.0.Minutes());
		/// <summary>
		/// Lazy delays building each of these services until its Value is first read by one of the
		/// methods below.
		/// </summary>
		private readonly Lazy<ISendLogsService> _sendLogsService;
		private readonly Lazy<IRestartToolbarService> _restartToolbarService;
		private readonly Lazy<ISupportService> _supportService;
		private readonly Lazy<IToolbarDirectoriesProvider> _toolbarDirectoriesProvider;
		private readonly Lazy<IProxySettingsService> _proxySettingsService;
		private readonly Lazy<IAutostartService> _autostartService;
		private readonly Lazy<IPasswordService> _passwordService;
		private readonly Lazy<IMainWindowService> _mainWindowService;
		private readonly Lazy<IShutdownService> _shutdownService;
		private readonly Lazy<IToolbarContext> _toolbarContext;
		private readonly ILogShippingService _logShippingService;
		private readonly IBackgroundUpdateNotifications _toolbarUpdateNotifications;
		/// <summary>
		/// Invoked on each ExpireSession call, so a scheduler is obtained per request rather than
		/// held in a field.
		/// </summary>
		private readonly Func<IReloginScheduler> _reloginSchedulerFactory;
		private readonly IToolbarCutOffService _toolbarCutOffService;
		private readonly ISessionExpiryService _sessionExpiryService;
		private readonly IRunningApplicationRepository _runningApplicationRepository;
		private readonly ILayoutSelectionDialogFactory _layoutSelectionDialogFactory;
		private readonly ISessionExpiredDialogFactory _sessionExpiredDialogFactory;
		private readonly IChatProcessManager _chatProcessManager;

		public ToolbarUIFeedbackService(
			Lazy<ISendLogsService> sendLogsService, 
			Lazy<IRestartToolbarService> restartToolbarService, 
			Lazy<ISupportService> supportService, 
			Lazy<IToolbarDirectoriesProvider> toolbarDirectoriesProvider,
			Lazy<IProxySettingsService> proxySettingsService,
			Lazy<IAutostartService> autostartService,
			Lazy<IPasswordService> passwordService,
			Lazy<IMainWindowService> mainWindowService,
			Lazy<IShutdownService> shutdownService,
			Lazy<IToolbarContext> toolbarContext,
			ILogShippingService logShippingService,
			IBackgroundUpdateNotifications toolbarUpdateNotifications,
			Func<IReloginScheduler> reloginSchedulerFactory,
			IToolbarCutOffService toolbarCutOffService,
			ISessionExpiryService sessionExpiryService,
			IRunningApplicationRepository runningApplicationRepository,
			ILayoutSelectionDialogFactory layoutSelectionDialogFactory,
			ISessionExpiredDialogFactory sessionExpiredDialogFactory,
			IChatProcessManager chatProcessManager
			)
		{
			_sendLogsService = sendLogsService;
			_restartToolbarService = restartToolbarService;
			_supportService = supportService;
			_toolbarDirectoriesProvider = toolbarDirectoriesProvider;
			_proxySettingsService = proxySettingsService;
			_autostartService = autostartService;
			_passwordService = passwordService;
			_mainWindowService = mainWindowService;
			_shutdownService = shutdownService;
			_toolbarContext = toolbarContext;
			_logShippingService = logShippingService;
			_toolbarUpdateNotifications = toolbarUpdateNotifications;
			_reloginSchedulerFactory = reloginSchedulerFactory;
			_toolbarCutOffService = toolbarCutOffService;
			_sessionExpiryService = sessionExpiryService;
			_runningApplicationRepository = runningApplicationRepository;
			_layoutSelectionDialogFactory = layoutSelectionDialogFactory;
			_sessionExpiredDialogFactory = sessionExpiredDialogFactory;
			_chatProcessManager = chatProcessManager;
		}

		/// <summary>
		/// Handlers are added, not replaced, so each call to this method attaches another full set
		/// and events would then be pushed more than once.
		/// </summary>
		public Task Initialize()
		{
			_toolbarUpdateNotifications.RestartRequired += settings => _toolbarRestartRequiredSubject.OnNext(settings);
			// The shutting-down event hands over a registration delegate; the operation registered
			// here only pushes the marker and completes at once.
			_toolbarContext.Value.ToolbarShuttingDown += registerAsyncOperation => registerAsyncOperation(() =>
			{
				_toolbarShutdownSubject.OnNext("ToolbarShutdown");
				return TaskHelper.CompletedTask;
			});
			// Cut-off, expiry and reauthentication all write into the same state subject, so the
			// last event raised decides the current ToolbarState.
			_toolbarCutOffService.CutOffHappened += () => _toolbarStateSubject.OnNext(ToolbarState.PerformingSaturdayCutoff);
			_sessionExpiryService.SessionExpired += () => _toolbarStateSubject.OnNext(ToolbarState.SessionExpired);
			_sessionExpiryService.SessionReauthenticated += () => _toolbarStateSubject.OnNext(ToolbarState.Normal);
			_runningApplicationRepository.RunningApplicationStateChanged += OnRunningApplicationStateChanged;
			return TaskHelper.CompletedTask;
		}

		public Task SendLogs()
		{
			// Shows the send-logs UI with a fixed subject text and LogSource.Unknown.
			return _sendLogsService.Value.ShowSendLogsAsync("Toolbar NG: Logs sent by user from plexus API", LogSource.Unknown);
		}

		public Task<bool> RestartToolbar()
		{
			// Bridges the callback-based confirmation into a task; the TrySet calls mean a second
			// signal is ignored instead of throwing.
			var restartConfirmedTaskCompletionSource = new TaskCompletionSource<bool>();
			TaskHelper.RunOnThreadPool(async () =>
			{
				try
				{
					// True only when a restart is pending and its settings ask for a new folder;
					// when no restart is pending, restartSettings may be null, which is why the
					// version below is read with ?.
					var useNewFolder = _toolbarUpdateNotifications.IsRestartRequired(out var restartSettings) && restartSettings.UseNewFolder;
					await _restartToolbarService.Value.RestartAsync(
						ShutdownReason.RestartRequestedFromToolbarPlexusApi,
						useNewFolder,
						restartSettings?.TargetToolbarPackageVersion,
						ShutdownMethod.SilentMode,
						confirmed => restartConfirmedTaskCompletionSource.TrySetResult(confirmed),
						null);
				}
				catch (Exception e)
				{
					restartConfirmedTaskCompletionSource.TrySetException(e);
				}
			}).IgnoreAwait(Log, $"Exception during attempt to restart toolbar");
			// Completes only when the confirmation callback fires or RestartAsync throws; if
			// neither happens, the returned task stays pending.
			return restartConfirmedTaskCompletionSource.Task;
		}

		public Task OpenContactInformation()
		{
			// Runs the support call on the thread pool, so the caller's context is not used to
			// start it.
			return TaskHelper.RunOnThreadPool(() =>
			{
				return _supportService.Value.OpenContactDetailsAsync();
			});
		}

		public void OpenLogsFolder()
		{
			// Starts Explorer with the root log directory as its argument.
			Process.Start("explorer", _toolbarDirectoriesProvider.Value.RootLogDirectory);
		}

		public Task OpenSupportMaterials()
		{
			return TaskHelper.RunOnThreadPool(() =>
			{
				return _supportService.Value.OpenHelpCenterAsync();
			});
		}

		public Task OpenSupportChat()
		{
			return _chatProcessManager.ShowChat();
		}

		public void OpenConnectivitySettings()
		{
			_proxySettingsService.Value.ShowProxySettings();
		}

		public Task SetAutostartMode(bool enabled)
		{
			return _autostartService.Value.SetAutostart(enabled);
		}

		public Task<bool> IsAutostartEnabled()
		{
			return _autostartService.Value.IsAutostartEnabledAsync();
		}

		public Task<bool> TryOpenChangePasswordSite()
		{
			return _passwordService.Value.TryOpenChangePasswordSite();
		}

		public Task<bool> TryOpenSetSecurityQuestionSite()
		{
			return _passwordService.Value.TryOpenSetSecurityQuestionSite();
		}

		public IObservable<string> ToolbarRestartRequired
		{
			// Maps each setting to its manifest version and drops consecutive repeats, so two
			// RestartRequired events for the same version reach a subscriber once.
			get { return _toolbarRestartRequiredSubject.Select(settings => settings.NewManifestVersion).DistinctUntilChanged(); }
		}

		public IObservable<string> ShutdownRequestedEventStream
		{
			// The only value ever pushed is "ToolbarShutdown", so after DistinctUntilChanged each
			// subscriber receives it at most once.
			get { return _toolbarShutdownSubject.DistinctUntilChanged(); }
		}

		public IObservable<ToolbarState> ToolbarStateStream
		{
			// Repeated cut-off events give one PerformingSaturdayCutoff until the state moves to
			// another value.
			get { return _toolbarStateSubject.DistinctUntilChanged(); }
		}

		public IObservable<AppLastLoginInfo> AppLastLoginStream
		{
			get { return _appLastLoginInfoSubject.DistinctUntilChanged(); }
		}

		public Task<LastLoginInfoDto> GetLastLoginInfo()
		{
			// With no session, the login and last login time are null; Location is read without a
			// null check.
			var toolbarContext = _toolbarContext.Value;
			return Task.FromResult(
				new LastLoginInfoDto(
					toolbarContext.Session?.UserLogin,
					toolbarContext.Session?.LastLoginTimeUtc, 
					toolbarContext.Location.Name
					));
		}

		public Task<Rectangle> ShowToolbarRestartStateDialog(Rectangle controlRectangle, Rectangle windowRectangle)
		{
			// Looks through three possible dialogs; the first one that is open gets brought
			// forward.
			var activeDialogViewModel = GetActiveSessionExpiredDialogViewModel();
			if (activeDialogViewModel != null)
			{
				// Runs on the main context and returns the rectangle produced by
				// BringToFrontAndCenter for the given window rectangle.
				return TaskHelper.RunInMainContext(() => activeDialogViewModel.WindowContext.BringToFrontAndCenter(windowRectangle));
			}
			// Throws synchronously, so the caller gets the exception from the call itself rather
			// than from a faulted task.
			throw new Exception("There is no active restart state dialog");
		}

		private IWindowContextViewModel? GetActiveSessionExpiredDialogViewModel()
		{
			// Checks in order: session-expired dialog, then layout selection dialog, then relogin
			// splash screen; the first non-null wins and null is returned if none is open.
			return _sessionExpiredDialogFactory.GetActiveDialog() ??
				_layoutSelectionDialogFactory.GetActiveDialog() ??
				(IWindowContextViewModel?)_sessionExpiryService.GetActiveReloginSplashScreen();
		}

		public Task ExpireSession()
		{
			// A zero delay asks the freshly created scheduler to relogin right away.
			_reloginSchedulerFactory().ScheduleRelogin(0.Seconds());
			return TaskHelper.CompletedTask;
		}

		public Task PerformSessionCutOff()
		{
			// Whether the cut-off then raises CutOffHappened, and so updates the state stream,
			// depends on the cut-off service.
			return _toolbarCutOffService.PerformCutOff();
		}

		public Task ShowMainWindow()
		{
			return _mainWindowService.Value.ShowMainWindow(false);
		}

		public Task<bool> ExitToolbar()
		{
			// Same bridging as RestartToolbar: the task completes from the confirmation callback
			// or faults with the shutdown exception.
			var shutdownConfirmedTaskCompletionSource = new TaskCompletionSource<bool>();
			TaskHelper.RunOnThreadPool(async () =>
			{
				try
				{
					await _shutdownService.Value.ShutdownWithConfirmationAsync(
						ShutdownReason.ShutdownRequestedFromToolbarPlexusApi,
						ShutdownMethod.SilentMode,
						null,
						confirmed => shutdownConfirmedTaskCompletionSource.TrySetResult(confirmed));
				}
				catch (Exception e)
				{
					shutdownConfirmedTaskCompletionSource.TrySetException(e);
				}
			}).IgnoreAwait(Log, $"Exception during attempt to shutdown toolbar");
			return shutdownConfirmedTaskCompletionSource.Task;
		}

		public Task<string?> SendLogsWithoutUi(CancellationToken cancellationToken)
		{
			// Uses the same subject text and LogSource.Unknown as SendLogs, but shows no UI and
			// honours the cancellation token.
			return _logShippingService.SendAllLogsOrGetArchivePath(
				"Toolbar NG: Logs sent by user from plexus API",
				LogSource.Unknown,
				cancellationToken);
		}

		private void OnRunningApplicationStateChanged(IApplicationRunningState appState, ApplicationStateChangedArgs args)
		{
			var lastLoginTime = appState.Launchable.LastLoginTime;
			// Publishes only on a move to Running, and only for apps that have a last login time
			// and are set to show it.
			if (args.NewState == ApplicationState.Running && 
				lastLoginTime != null && 
				appState.Launchable.ShowLastLoginTime)
			{
				var appKey = appState.Launchable.AppKey;
				// Pushed into the three-minute replay window, so subscribers joining within that
				// time still receive this login.
				_appLastLoginInfoSubject.OnNext(new AppLastLoginInfo(appKey, lastLoginTime.Value));
			}
		}
	}
}
