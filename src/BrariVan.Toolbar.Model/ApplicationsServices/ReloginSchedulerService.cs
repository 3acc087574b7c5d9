/*
 * Turns toolbar session events into relogin scheduling. After a foreground authentication it
 * schedules a relogin for the session's remaining time and cancels any pending background relogin.
 * It then schedules either web SSO restoration at the session's expiry or a relogin on unlock,
 * depending on whether the session has a SAML assertion. After a background authentication it
 * schedules a background relogin 15 minutes early. A command-line session expiration time
 * overrides the computed delay in both cases. Invalidation of either session cancels its matching
 * relogin, and shutdown cancels both relogins and the web SSO restoration.
 */
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Model.SessionExpiry;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.ApplicationsServices
{
	[ManualRegistration]
	internal class ReloginSchedulerService : IToolbarApplicationService
	{
		private static readonly ILog Log = LogManager.GetLogger<ReloginSchedulerService>();
		private readonly IToolbarContext _toolbarContext;
		private readonly IReloginScheduler _reloginScheduler;
		private readonly IReloginInBackgroundScheduler _reloginInBackgroundScheduler;
		private readonly IRestoreWebSsoScheduler _restoreWebSsoScheduler;
		private readonly IReloginOnUnlockService _reloginOnUnlockService;
		/// <summary>
		/// This factory is invoked on each authentication, so the command-line arguments are read
		/// at that moment and not at construction.
		/// </summary>
		private readonly Func<ICommandLineArguments> _commandLineArgumentsProviderFactory;

		public ReloginSchedulerService(IToolbarContext toolbarContext,
			IReloginScheduler reloginScheduler,
			IReloginInBackgroundScheduler reloginInBackgroundScheduler,
			Func<ICommandLineArguments> commandLineArgumentsProviderFactory,
			IRestoreWebSsoScheduler restoreWebSsoScheduler,
			IReloginOnUnlockService reloginOnUnlockService)
		{
			_toolbarContext = toolbarContext;
			_reloginScheduler = reloginScheduler;
			_reloginInBackgroundScheduler = reloginInBackgroundScheduler;
			_commandLineArgumentsProviderFactory = commandLineArgumentsProviderFactory;
			_restoreWebSsoScheduler = restoreWebSsoScheduler;
			_reloginOnUnlockService = reloginOnUnlockService;
		}

		public Task Initialize()
		{
			_toolbarContext.Authenticated += ToolbarContextOnAuthenticated;
			_toolbarContext.AuthenticatedInBackground += ToolbarContextOnAuthenticatedInBackground;
			_toolbarContext.SessionInvalidating += _ => CancelScheduledRelogin();
			_toolbarContext.BackgroundSessionInvalidating += _ => CancelScheduledBackgroundRelogin();
			_toolbarContext.ToolbarShuttingDown += _ => CancelAllScheduledRelogins();
			return TaskHelper.CompletedTask;
		}

		private void ToolbarContextOnAuthenticated(ISession session)
		{
			Log.Debug("Scheduling relogin after authentication");
			// A command-line expiration time takes precedence; otherwise the session's remaining
			// time is used unchanged.
			var sessionExpirationTime = _commandLineArgumentsProviderFactory().SessionExpirationTime ?? session.RemainingTime;
			_reloginScheduler.ScheduleRelogin(sessionExpirationTime);
			// A foreground login replaces any background relogin that was still pending.
			_reloginInBackgroundScheduler.CancelScheduledRelogin();
			// With no SAML assertion, restoration is timed to the absolute UTC expiry; with one, a
			// relogin is arranged for when the session is unlocked.
			if (session.SamlAssertion == null)
				_restoreWebSsoScheduler.ScheduleWebSsoRestoration(session.UserLogin, session.ExpiryDateUtc);
			else
			{
				var userLogin = session.UserLogin;
				_reloginOnUnlockService.ScheduleReloginOnSessionUnlocked(userLogin);
			}

			Log.Debug("Relogin scheduled after authentication");
		}

		private void ToolbarContextOnAuthenticatedInBackground(ISession session)
		{
			Log.Debug("Scheduling relogin after authentication in background");
			const int reduceSessionBy = 15;
			// Example: a remaining time of 60 minutes gives a 45-minute delay. The command-line
			// override is not reduced. A remaining time under 15 minutes produces a negative
			// TimeSpan, which is passed on as it is.
			var sessionExpirationTime = _commandLineArgumentsProviderFactory().SessionExpirationTime ?? session.RemainingTime.Subtract(TimeSpan.FromMinutes(reduceSessionBy));
			_reloginInBackgroundScheduler.ScheduleRelogin(session.UserLogin, sessionExpirationTime);
			Log.Debug("Relogin scheduled after authentication in background");
		}


		private void CancelScheduledRelogin()
		{
			_reloginScheduler.CancelScheduledRelogin();
		}

		private void CancelScheduledBackgroundRelogin()
		{
			_reloginInBackgroundScheduler.CancelScheduledRelogin();
		}

		private void CancelAllScheduledRelogins()
		{
			CancelScheduledRelogin();
			CancelScheduledBackgroundRelogin();
			_restoreWebSsoScheduler.CancelScheduledWebSsoRestoration();
		}
	}
}
