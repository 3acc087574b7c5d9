/*
 * Locks and unlocks running applications after user inactivity, driven by per-application trackers
 * and by the toolbar's authentication events. UpdateInactivityTracking keeps one tracker per
 * AppKey and starts it with Inactivate as its callback. When a tracker fires, every non-paused
 * running instance of that key is handed to the notificator: success records the instance as
 * inactive, and failure raises RestartRequired. A later authentication restarts the matching
 * trackers and reactivates the recorded instances, putting back any the notificator refuses.
 * Closed instances are released, and instances that start while their tracker is stopped are
 * locked after a short delay.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
	[ManualRegistration]
	internal class AppInactivityService : IAppInactivityService
	{
		private static readonly ILog Log = LogManager.GetLogger<AppInactivityService>();

		private readonly IInactivityNotificator _inactivityNotificator;
		private readonly IRunningApplicationRepository _runningApplicationRepository;
		private readonly ITrackedAppFactory _trackedAppFactory;
		private readonly IMISServiceClient _misServiceClient;
		private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;

		/// <summary>
		/// Holds the instances currently locked by this service. Entries leave on activation or
		/// close, and return when activation fails.
		/// </summary>
		private readonly InactiveApps _inactiveRunningApps = new InactiveApps();
		/// <summary>
		/// Keyed by AppKey, so all running instances of one launchable share a single tracker.
		/// </summary>
		private readonly ConcurrentDictionary<string, ITrackedApp> _tracking = new ConcurrentDictionary<string, ITrackedApp>();
		/// <summary>
		/// Holds instances excluded from key-based inactivation until they are resumed.
		/// </summary>
		private readonly ConcurrentSet<IRunningApplication> _pausedRunningApps = new ConcurrentSet<IRunningApplication>();

		/// <summary>
		/// The events start with empty handlers so they can be raised without a null check.
		/// </summary>
		public event Action<IRunningApplication> ActivationRequired = x => { };

		public event Action<IRunningApplication> RestartRequired = x => { };

		public AppInactivityService(
			IInactivityNotificator inactivityNotificator,
			IToolbarContext toolbarContext,
			IRunningApplicationRepository runningApplicationRepository,
			ITrackedAppFactory trackedAppFactory,
			IMISServiceClient misServiceClient,
			IRequiredAuthenticationProvider requiredAuthenticationProvider
			)
		{
			_inactivityNotificator = inactivityNotificator;
			_runningApplicationRepository = runningApplicationRepository;
			_trackedAppFactory = trackedAppFactory;
			_misServiceClient = misServiceClient;
			_requiredAuthenticationProvider = requiredAuthenticationProvider;
			inactivityNotificator.ActivationRequested += OnActivationRequested;
			inactivityNotificator.AppSubscribed += OnAppSubscribed;

			toolbarContext.Authenticated += ToolbarContextOnAuthenticated;
			// Both an initial login and a SAML update reactivate the apps that match the session's
			// login type.
			toolbarContext.ComplementarySamlUpdated += ToolbarContextOnAuthenticated;

			runningApplicationRepository.ApplicationInstanceClosed += (state, runningApp, args) => StopTracking(runningApp);
			runningApplicationRepository.ApplicationInstanceStarted += OnApplicationInstanceStarted;
		}

		private void OnApplicationInstanceStarted(IApplicationRunningState appRunningState, IRunningApplication runningApp)
		{
			var app = appRunningState.Launchable;

			// Only apps that IsPseudoLocked reports as locked need handling here; all others start
			// normally.
			if (!IsPseudoLocked(app))
			{
				return;
			}

			Log.InfoFormat("Inactivity timeout happened while app was starting - {0}", runningApp);

			TaskHelper.IgnoreAwait(
				TaskHelper.ScheduleOnThreadPool(
					async () =>
					{
						Log.DebugFormat("Give just started app a few seconds to subscribe on Inactivity by Synapse - {0}", runningApp);

						// The 2000 ms wait gives the new instance time to subscribe first. The
						// lock state is checked again because it may have changed during the wait.
						await Task.Delay(2000);

						if (IsPseudoLocked(app))
						{
							Inactivate(runningApp);
						}
					}),
				Log,
				"Failed to inactivate app - {0}",
				runningApp);
		}

		private void OnActivationRequested(IRunningApplication runningApp)
		{
			// The analytics call is not awaited, so ActivationRequired is raised without waiting
			// for it.
			TaskHelper.IgnoreAwait(_misServiceClient.RegisterInactivityEvent(runningApp.LaunchMessage.Launchable.Name, InactivityEventType.AppAskedForActivation));
			ActivationRequired(runningApp);
		}

		private void OnAppSubscribed(IRunningApplication runningApp)
		{
			TaskHelper.IgnoreAwait(_misServiceClient.RegisterInactivityEvent(runningApp.LaunchMessage.Launchable.Name, InactivityEventType.AppSubscribed));
		}

		private void ToolbarContextOnAuthenticated(ISession session)
		{
			LoginType loginType = session.LoginType;
			Log.InfoFormat("Toolbar authenticated with {0}", loginType);

			Activate(
				x => _requiredAuthenticationProvider.Matches(x.RequiredAuthentication, loginType)
			);
		}

		public void Activate(RequiredAuthentication authenticationLevel)
		{
			// Selects every app whose required authentication is at or below the given level,
			// using the ordering of RequiredAuthentication.
			Activate(
				app => app.RequiredAuthentication <= authenticationLevel
			);
		}

		public void ActivationCanceled(IRunningApplication app)
		{
			// Any exception from reporting or notifying is logged and swallowed, so a cancellation
			// never propagates to the caller.
			try
			{
				TaskHelper.IgnoreAwait(_misServiceClient.RegisterInactivityEvent(app.LaunchMessage.Launchable.Name, InactivityEventType.ActivationCanceled));
				_inactivityNotificator.ActivationCanceled(app);
			}
			catch (Exception ex)
			{
				Log.WarnFormat("Cannot say app that activation canceled - {0}", ex, app);
			}
		}

		private void Activate(Func<ILaunchable, bool> predicate)
		{
			// Trackers for the matching apps are restarted before the inactive instances are taken
			// out of the set.
			SubscribeAppsToInactivity(predicate);

			var toActivateApps = _inactiveRunningApps.Remove(
				runningApp => predicate(runningApp.LaunchMessage.Launchable)
			);
			if (toActivateApps.Length == 0)
			{
				return;
			}

			string launchableAppsStr = string.Join(", ", toActivateApps.Select(app => app.LaunchMessage.Launchable.AppKey));
			Log.InfoFormat("Activating the following apps: {0}", launchableAppsStr);

			foreach (IRunningApplication launchableApp in toActivateApps)
			{
				// A failure for one app is logged and the loop continues with the next.
				// Activate(IRunningApplication) has already put the failed instance back before
				// rethrowing.
				try
				{
					TaskHelper.IgnoreAwait(_misServiceClient.RegisterInactivityEvent(launchableApp.LaunchMessage.Launchable.Name, InactivityEventType.UnlockApp));
					Activate(launchableApp);
				}
				catch (Exception)
				{
					Log.ErrorFormat("Cannot activate app - {0}", launchableApp);
				}
			}
		}

		private void SubscribeAppsToInactivity(Func<ILaunchable, bool> predicate)
		{
			// The predicate is tested against each tracker's current launchable, which
			// UpdateInactivityTracking refreshes on every update.
			foreach (ITrackedApp app in _tracking.Values.Where(x => predicate(x.App)))
			{
				app.TryStartTrackingInactivity(Inactivate);
			}
		}

		private void Inactivate(string appKey)
		{
			Log.InfoFormat("Inactivate app - {0}", appKey);

			// Collects the instances of every running application with this AppKey, minus the
			// paused ones. For example, three instances with one paused gives two instances to
			// lock.
			IRunningApplication[] toInactivateApps = _runningApplicationRepository
				.GetRunningApplications()
				.Where(runningApp => runningApp.Launchable.AppKey == appKey)
				.SelectMany(x => x.Instances)
				.Except(_pausedRunningApps)
				.ToArray();
			if (toInactivateApps.Length == 0)
			{
				return;
			}

			Log.InfoFormat("Inactivate {0} running apps - {1}", toInactivateApps.Length, appKey);

			foreach (IRunningApplication runningApp in toInactivateApps)
			{
				Inactivate(runningApp);
			}
		}

		private void Inactivate(IRunningApplication runningApp)
		{
			Log.InfoFormat("Inactivate running app - {0}", runningApp);

			ILaunchable app = runningApp.LaunchMessage.Launchable;
			try
			{
				// A true result records the instance as inactive for later activation. A false
				// result or an exception does not record it and raises RestartRequired instead.
				if (_inactivityNotificator.Inactivate(runningApp))
				{
					TaskHelper.IgnoreAwait(_misServiceClient.RegisterInactivityEvent(app.Name, InactivityEventType.LockApp));
					_inactiveRunningApps.Add(runningApp);
				}
				else
				{
					Log.InfoFormat("Cannot deactivate app. App restart required - {0}", app.AppKey);
					TaskHelper.IgnoreAwait(_misServiceClient.RegisterInactivityEvent(app.Name, InactivityEventType.KillApp));
					RestartRequired(runningApp);
				}
			}
			catch (Exception ex)
			{
				Log.ErrorFormat("Failed to deactivate app. App restart required - {0}", ex, app.AppKey);
				TaskHelper.IgnoreAwait(_misServiceClient.RegisterInactivityEvent(app.Name, InactivityEventType.KillApp));
				RestartRequired(runningApp);
			}
		}

		private void StopTracking(IRunningApplication runningApp)
		{
			// Only trackable apps get trackers in UpdateInactivityTracking, so other apps are
			// skipped here.
			if (!runningApp.LaunchMessage.Launchable.IsInactivityTrackable())
			{
				return;
			}

			Log.InfoFormat("Stop tracking application - {0}", runningApp.LaunchMessage.Launchable.AppKey);
			// The shared per-AppKey tracker stays in place, because other instances of the same
			// app may still be running.
			_inactiveRunningApps.Remove(runningApp);
			_inactivityNotificator.StopNotifying(runningApp);
		}

		private void Activate(IRunningApplication runningApp)
		{
			Log.InfoFormat("Application activated - {0}. Restart tracking", runningApp.LaunchMessage.Launchable.AppKey);
			try
			{
				// A false result puts the instance back so that a later authentication retries it.
				// On an exception the instance is also put back, and the exception is rethrown to
				// the calling loop.
				if (!_inactivityNotificator.Activate(runningApp))
				{
					Log.InfoFormat("Cannot activate app - back to inactive state - {0}", runningApp.LaunchMessage.Launchable.AppKey);
					_inactiveRunningApps.Add(runningApp);
				}
			}
			catch (Exception)
			{
				Log.WarnFormat("Failed to activate app - back to inactive state - {0}", runningApp.LaunchMessage.Launchable.AppKey);
				_inactiveRunningApps.Add(runningApp);
				throw;
			}
		}

		public void UpdateInactivityTracking(ILaunchable app)
		{
			if (app.IsInactivityTrackable())
			{
				// A new key gets a tracker that starts at once with Inactivate as its callback. An
				// existing tracker only receives the updated launchable and is not restarted here.
				_tracking.AddOrUpdate(
					app.AppKey,
					appKey =>
					{
						ITrackedApp trackedApp = _trackedAppFactory.Create(app);
						trackedApp.TryStartTrackingInactivity(Inactivate);
						return trackedApp;
					},
					(appKey, oldTrackedApp) =>
					{
						oldTrackedApp.UpdateApp(app);
						return oldTrackedApp;
					});
			}
			else if (_tracking.TryRemove(app.AppKey, out ITrackedApp trackedApp))
			{
				// An app that is no longer trackable loses its tracker, which is stopped here. An
				// app with no tracker is left alone.
				trackedApp.StopTracking();
			}
		}

		public bool IsPseudoLocked(ILaunchable app)
		{
			// Returns true only for a trackable app that has a tracker whose IsStopped is set. An
			// app never registered through UpdateInactivityTracking returns false.
			return app.IsInactivityTrackable() && _tracking.TryGetValue(app.AppKey, out ITrackedApp trackedApp) && trackedApp.IsStopped;
		}

		public void PauseInactivityTracking(IRunningApplication runningApplication)
		{
			// Pausing affects only Inactivate(string). A starting instance can still be locked
			// through OnApplicationInstanceStarted, which does not consult this set.
			_pausedRunningApps.Add(runningApplication);
		}

		public void ResumeInactivityTracking(IRunningApplication runningApplication)
		{
			_pausedRunningApps.Remove(runningApplication);
		}
	}
}
