/*
 * Offers the user a toolbar restart once an update is ready, after startup, on each Windows
 * unlock, and whenever the updater raises its restart-required event. The startup and unlock paths
 * first read the stored snooze state and stay silent only while a snooze is active for the same
 * manifest version. The updater event goes straight to the prompt. A one-slot semaphore keeps
 * prompts from stacking, and after the prompt closes a one-day snooze is saved for that version.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Model.RestartService;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using BrariVan.Toolbar.UI.Screens.ToolbarWarningPopup;
using ShutdownReason = BrariVan.Toolbar.Foundation.UserSettings.ShutdownReason;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
	public class DisplayToolbarUpdateNotificationStep : IPostStartupStep
	{
		private static readonly ILog Log = global::Common.Logging.LogManager.GetLogger<DisplayToolbarUpdateNotificationStep>();

		private readonly ISettingsProvider _settingsProvider;
		private readonly IBackgroundUpdateNotifications _toolbarUpdateNotifications;
		private readonly IWindowsSessionService _windowsSessionService;
		private readonly IUserMessageService _userMessageService;
		private readonly IRestartToolbarService _restartToolbarService;

		/// <summary>
		/// Holds one slot; taken with a zero timeout so a concurrent caller skips rather than
		/// queues a second prompt.
		/// </summary>
		private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

		/// <summary>
		/// Holds the unlock subscription for the lifetime of this step.
		/// </summary>
		private IDisposable _anchor;

		public DisplayToolbarUpdateNotificationStep(ISettingsProvider settingsProvider, IBackgroundUpdateNotifications toolbarUpdateNotifications, IWindowsSessionService windowsSessionService, IUserMessageService userMessageService, IRestartToolbarService restartToolbarService)
		{
			_settingsProvider = settingsProvider;
			_toolbarUpdateNotifications = toolbarUpdateNotifications;
			_windowsSessionService = windowsSessionService;
			_userMessageService = userMessageService;
			_restartToolbarService = restartToolbarService;
		}

		/// <summary>
		/// Runs the check once right away, then wires up unlock and restart-required triggers for
		/// later prompts.
		/// </summary>
		public async Task Perform(StartupContext startupContext)
		{
			await CheckIfUpdateAlreadyPrepared();

			_anchor = _windowsSessionService.SessionUnlocked.Subscribe(_ => TaskHelper.IgnoreAwait(OnWindowsUnlock(), Log, "Failed to handle Windows unlock"));
			_toolbarUpdateNotifications.RestartRequired += ToolbarUpdateNotificationsOnRestartRequired;
		}

		private async Task CheckIfUpdateAlreadyPrepared()
		{
			Log.Info("Check if Toolbar update has been already prepared");

			if (!_toolbarUpdateNotifications.IsRestartRequired(out var restartSettings))
			{
				Log.Debug("Restart not required");
				return;
			}

			var notificationSettings = await _settingsProvider.GetSettingsAsync<ToolbarUpdateNotificationSettings>();

			// Example: if snoozed until 10:00 UTC for version A, a check at 09:00 with A pending
			// is skipped. With B pending, the prompt still shows. After 10:00, it shows for any
			// version.
			if (notificationSettings.SnoozeUntilUtc.HasValue && DateTime.UtcNow < notificationSettings.SnoozeUntilUtc.Value)
			{
				if (notificationSettings.SnoozedManifestVersion == restartSettings.NewManifestVersion)
				{
					Log.Info($"Skip update notification - snoozed until {notificationSettings.SnoozeUntilUtc.Value.ToLocalTime()}");
					return;
				}

				Log.Info($"Ignore snoozing since it was set for {notificationSettings.SnoozedManifestVersion}, but now we are asking to update to {restartSettings.NewManifestVersion}");
			}

			await NotifyUserAboutUpdate(restartSettings);
		}

		private async Task NotifyUserAboutUpdate(ToolbarRestartSettings restartSettings)
		{
			// WaitAsync(0) returns false immediately when a prompt is already open, so this call
			// then does nothing.
			if (await _semaphore.WaitAsync(0))
			{
				var res = await _userMessageService
					.Show(UserMessageType.ConfirmationToRestartToolbar, WindowStartupLocation.CenterScreen, CancellationToken.None, restartSettings.NewManifestVersion);

				if (res == PopupResult.PrimaryButton)
				{
					// Only the primary button restarts. Any other result just falls through to the
					// snooze below.
					await _restartToolbarService.RestartAsync(ShutdownReason.RestartUserClickedOnToolbarUpdateNotification, restartSettings.UseNewFolder, restartSettings.TargetToolbarPackageVersion);
				}

				// Saved regardless of the button pressed, replacing earlier settings wholesale.
				// Unlocks within the next day for this version therefore stay quiet.
				await _settingsProvider.UpdateSettings<ToolbarUpdateNotificationSettings>(_ => new ToolbarUpdateNotificationSettings
				{
					SnoozeUntilUtc = DateTime.UtcNow.AddDays(1),
					SnoozedManifestVersion = restartSettings.NewManifestVersion
				});

				_semaphore.Release();
			}
		}

		private void ToolbarUpdateNotificationsOnRestartRequired(ToolbarRestartSettings restartSettings)
		{
			// The event handler is synchronous, so the prompt is queued on the thread pool and
			// failures are only logged. This path does not consult the snooze settings.
			TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => NotifyUserAboutUpdate(restartSettings)), Log, "Failed to notify user about Toolbar update");
		}

		private async Task OnWindowsUnlock()
		{
			Log.Info("OnWindowsUnlock");
			// Unlocks reuse the startup check, so the snooze rules apply here too.
			await CheckIfUpdateAlreadyPrepared();
		}
	}
}
