/*
 * Turns launch events into crash reports raised through InternalComponentCrashed. Initialize
 * subscribes to successful launches, attaching a close handler to each running app of the watched
 * launch message kinds unless its key is excluded, and to launch failures of Pandora only. A close
 * not initiated by the toolbar with a nonzero exit code raises a report carrying log requests, a
 * version and a process name. Dispose ends both subscriptions; handlers already attached to
 * running apps stay until those apps close.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	using System.Reactive.Disposables;

	using System.Reactive.Linq;

	using System.Reactive.Subjects;

	using BrariVan.Toolbar.Applications.Contracts;
	using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
	using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
	using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
	using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
	using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
	using BrariVan.Toolbar.Applications.Contracts.MyApps;
	using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedApp;
	using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;
	using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
	using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages;
	using BrariVan.Toolbar.Foundation.Model.LogShipping;

	internal class ProcessCrashWatcher : IInternalComponentCrashReporter, IToolbarApplicationService
	{
		/// <summary>
		/// App keys, matched case-sensitively, that never get a close handler, so their exits
		/// produce no reports.
		/// </summary>
		private readonly HashSet<string> _nonReportableApps = new HashSet<string>(new[] { "TBNG-HELPER", "TBNG-STATISTICS", "ChromiumHost", "MagnetoWeb" });
		private IDisposable _disposable;
		private readonly IAppLaunchEventProvider _appLaunchEventProvider;
		private readonly IAppsCache _appsCache;

		/// <summary>
		/// Starts with an empty handler so raising the event needs no null check.
		/// </summary>
		public event Action<ComponentCrashInfo> InternalComponentCrashed = c => { };

		public ProcessCrashWatcher(
			IAppLaunchEventProvider appLaunchEventProvider,
			IAppsCache appsCache)
		{
			_appLaunchEventProvider = appLaunchEventProvider;
			_appsCache = appsCache;
		}

		public Task Initialize()
		{
			// Only exe, Magneto bundle, Magneto, Java, .NET and Electron launch messages are
			// watched; other launch kinds are ignored.
			IDisposable launchEventDisposable = _appLaunchEventProvider.LaunchedEvents
				.Where(
					message => !_nonReportableApps.Contains(message.LaunchMessage.AppKey)
						&& (message.LaunchMessage is IExeAppLaunchMessage || message.LaunchMessage is IMagnetoBundleAppLaunchMessage || message.LaunchMessage is IMagnetoAppLaunchMessage || 
							message.LaunchMessage is IJavaAppLaunchMessage || message.LaunchMessage is IDotNetAppLaunchMessage || message.LaunchMessage is IElectronAppLaunchMessage))
				.Subscribe(message => RegisterApplication(message.RunningApplication));

			IDisposable launchFailEventDisposable = _appLaunchEventProvider.LaunchFailedEvents
				.Where(message => message.LaunchMessage.AppKey == "Pandora")
				.Subscribe(ReportLaunchFailed);

			// Kept as one composite so Dispose can end both subscriptions together.
			_disposable = new System.Reactive.Disposables.CompositeDisposable(launchEventDisposable, launchFailEventDisposable);

			return TaskHelper.CompletedTask;
		}

		private void ReportLaunchFailed(LaunchFailedEventMessage launchFailedEventMessage)
		{
			ILaunchMessage launchMessage = launchFailedEventMessage.LaunchMessage;

			// Launch failures have no exit code, so the fixed reason text marks them instead.
			InternalComponentCrashed(new ComponentCrashInfo
			{
				AppKey = launchMessage.AppKey,
				Reason = "Launch Failed",
				LogRequests = LogRequestHelper.GetAppLogRequest(launchMessage.AppKey),
				Version = GetVersion(launchMessage),
				ProcessName = ResolveProcessName(launchFailedEventMessage.LaunchMessage)
			});
		}

		public void RegisterApplication(IRunningApplication runningApplication)
		{
			// The handler removes itself on the first close, so each registration produces at most
			// one report.
			runningApplication.ApplicationClosed += OutProcRunningApplication_ApplicationClosed;
		}

		private void OutProcRunningApplication_ApplicationClosed(IRunningApplication closedApp, ApplicationClosedEventArgs arg)
		{
			closedApp.ApplicationClosed -= OutProcRunningApplication_ApplicationClosed;

			// A close initiated by the toolbar, or any exit code of 0, counts as normal and raises
			// nothing.
			if (!arg.ClosedByToolbar && arg.ExitCode != 0)
			{
				// Log requests are built from the cached app when it is found, otherwise from the
				// app key alone.
				IToolbarApp app = _appsCache.GetAppOrNull(closedApp.LaunchMessage.AppKey);

				InternalComponentCrashed(new ComponentCrashInfo
				{
					AppKey = closedApp.LaunchMessage.AppKey,
					ExitCode = arg.ExitCode,
					LogRequests = app == null ? LogRequestHelper.GetAppLogRequest(closedApp.LaunchMessage.AppKey) : LogRequestHelper.GetAppLogRequest(app),
					Version = GetVersion(closedApp),
					ProcessName = closedApp.Process != null ? closedApp.Process.ProcessName + ".exe" : ResolveProcessName(closedApp.LaunchMessage)
				});
			}
		}

		/// <summary>
		/// Version precedence: package version from the launch message, then the executable's file
		/// version when a process exists, then the message's AppVersion. For example, a packaged
		/// app with no package version but a versioned executable yields the file version.
		/// </summary>
		private string GetVersion(IRunningApplication closedApp)
		{
			var closedAppLaunchMessage = closedApp.LaunchMessage;
			string version = GetVersion(closedAppLaunchMessage);
			if (closedApp.Process != null)
			{
				version = version ?? GetExecutableVersion(closedApp.Process);
			}
			return version ?? closedAppLaunchMessage.AppVersion;
		}

		/// <summary>
		/// Yields null for any message that is not a packaged app, and also when reading launch
		/// details throws.
		/// </summary>
		private static string GetVersion(ILaunchMessage closedAppLaunchMessage)
		{
			try
			{
				return (closedAppLaunchMessage as IPackagedAppLaunchMessage)?.GetLaunchDetails()?.PackageVersion;
			}
			catch
			{
				return null;
			}
		}

		private string GetExecutableVersion(Foundation.Processes.IProcess process)
		{
			try
			{
				// Any failure reading the executable's version info yields null, letting the
				// caller fall back to AppVersion.
				return System.Diagnostics.FileVersionInfo.GetVersionInfo(process.ExecutablePath).FileVersion;
			}
			catch { return null; }
		}

		/// <summary>
		/// Only Electron launches map to a fixed host executable name; every other kind yields
		/// null.
		/// </summary>
		private string ResolveProcessName(ILaunchMessage launchMessage)
		{
			if (launchMessage is IElectronAppLaunchMessage)
			{
				return "AutobahnElectron.exe";
			}
			else
			{
				return null;
			}
		}

		public void Dispose()
		{
			// The exchange makes repeat calls harmless: only the first call receives the composite
			// and disposes it.
			Interlocked.Exchange(ref _disposable, null)?.Dispose();
		}
	}
}
