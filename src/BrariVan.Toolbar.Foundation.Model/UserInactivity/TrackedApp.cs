/*
 * Watches one launchable app for user inactivity and invokes a callback with the app's key once
 * the user has been idle for the app's timeout. A single lock guards the current app and the
 * active subscription, whose presence is what IsStopped reports. Starting subscribes once per
 * call, stopping disposes the subscription, and firing stops tracking before the callback runs, so
 * tracking must be started again for another notification.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
	internal class TrackedApp : ITrackedApp
	{
		private ILaunchable _app;
		private readonly IUserInactivityService _userInactivityService;
		private readonly ICommandLineArguments _commandLineArguments;
		private IDisposable _anchor;
		private static readonly ILog Log = LogManager.GetLogger<TrackedApp>();
		private readonly object _lock = new object();

		public TrackedApp(ILaunchable app, IUserInactivityService userInactivityService, ICommandLineArguments commandLineArguments)
		{
			_app = app;
			_userInactivityService = userInactivityService;
			_commandLineArguments = commandLineArguments;
		}

		public void UpdateApp(ILaunchable newApp)
		{
			ILaunchable oldApp;
			lock (_lock)
			{
				oldApp = _app;
				_app = newApp;
			}
			// Timeouts are read outside the lock from the captured old and new apps; a running
			// subscription keeps the timeout and key it was started with until tracking restarts.
			var newInactivityTimeout = newApp.InactivityTimeout;
			var oldInactivityTimeout = oldApp.InactivityTimeout;
			if (newInactivityTimeout != oldInactivityTimeout)
			{
				Log.InfoFormat("Inactivity timeout for {0} changed from {1} to {2}", newApp, oldInactivityTimeout, newInactivityTimeout);
			}
		}
		
		public bool IsStopped
		{
			get
			{
				lock (_lock)
				{
					return _anchor == null;
				}
			}
		}

		public ILaunchable App
		{
			get
			{
				lock (_lock)
				{
					return _app;
				}
			}
		}

		public void TryStartTrackingInactivity(Action<string> callback)
		{
			ILaunchable toolbarApp;
			lock (_lock)
			{
				toolbarApp = _app;
			}
			Log.InfoFormat("Start tracking - {0}", toolbarApp);
			var maybeInactivityTimeout = toolbarApp.InactivityTimeout;
			if (maybeInactivityTimeout == null)
			{
				throw new InvalidOperationException("Inactivity timeout not set for app - " + toolbarApp);
			}
			// A command-line override wins over the app's own timeout, which is still logged as
			// the server value.
			var inactivityTimeout = _commandLineArguments.OverrideInactivityTimeout ?? toolbarApp.InactivityTimeout.Value;
			Log.InfoFormat("Inactivity timeout - {0} (server value: {1})", inactivityTimeout, toolbarApp.InactivityTimeout);
			var userInactivityAfter = _userInactivityService
				.ObserveUserInactivityAfter(inactivityTimeout)
				.Take(1)
				.Subscribe(x => OnInactivity(toolbarApp.AppKey, callback));
			
			lock (_lock)
			{
				// The subscription is built before this check, so when another start already holds
				// an anchor the new one is disposed and the first keeps running.
				if (_anchor == null)
				{
					_anchor = userInactivityAfter;
				} 
				else
				{
					Log.InfoFormat("Inactivity for app is already tracked - {0}", toolbarApp);
					userInactivityAfter.Dispose();
				}
			}
		}

		private void OnInactivity(string appKey, Action<string> callback)
		{
			Log.InfoFormat("Inactivate app - {0}", appKey);
			StopTracking();
			callback.Invoke(appKey);
		}

		public void StopTracking()
		{
			Log.InfoFormat("Stop tracking inactivity - {0} ", _app);
			IDisposable anchor;
			lock (_lock)
			{
				anchor = _anchor;
				_anchor = null;
			}
			anchor?.Dispose();
		}
	}
}
