/*
 * Picks the toolbar apps to start after startup and starts them without waiting for them. There
 * are two sources: apps in the apps cache flagged to launch on startup, and app keys saved from
 * the last session. GetLastSessionApps resolves the saved keys through the cache and, in the
 * background, drops keys it cannot resolve from the stored settings. GetAppsToLaunch merges both
 * lists, removes excluded apps and keeps one app per key. LaunchConcurrently then sends desktop
 * services and all other apps to two separate launchers.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.UserSettings;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
	/// <summary>
	/// Starts main Toolbar applications that were restored from the previous Toolbar session
	/// </summary>
	internal class LaunchAppsStep : IPostStartupStep
	{
		private readonly ISettingsProvider _settingsProvider;
		private readonly ILaunchService _launchService;
		private readonly IAppsCache _appsCache;
		private readonly ICommandLineArguments _arguments;
		private readonly IOrderedAppLaunchManager _orderedAppLaunchManager;
		private readonly IAutoLaunchAppsService _autoLaunchAppsService;

		public LaunchAppsStep(
			ISettingsProvider settingsProvider,
			ILaunchService launchService,
			IAppsCache appsCache,
			ICommandLineArguments arguments,
			IOrderedAppLaunchManager orderedAppLaunchManager,
			IAutoLaunchAppsService autoLaunchAppsService)
		{
			_settingsProvider = settingsProvider;
			_launchService = launchService;
			_appsCache = appsCache;
			_arguments = arguments;
			_orderedAppLaunchManager = orderedAppLaunchManager;
			_autoLaunchAppsService = autoLaunchAppsService;
		}

		public Task Perform(StartupContext startupContext)
		{				
			// The list is built in full before any launch begins, so every exclusion and the
			// logging have already happened when launching starts.
			var allAppsToLaunch = GetAppsToLaunch(startupContext);
			LaunchConcurrently(allAppsToLaunch);
			
			return TaskHelper.CompletedTask;
		}

		private IToolbarApp[] GetAppsToLaunch(StartupContext startupContext)
		{
			Log.InfoFormat("Building list of applications needed to be restarted");
			var apps = _appsCache.AllApps
				.Where(app => app.LaunchOnStartup)
				.ToArray();

			// Only the startup-flagged apps are dropped here; apps from the last session are still
			// restored when /SuppressAutoLaunch is given.
			if (_arguments.SuppressAutoLaunch && apps.Any())
			{
				Log.InfoFormat("/SuppressAutoLaunch - skip 'Launch on startup' apps");
				apps = new IToolbarApp[0];
			}

			IToolbarApp[] lastSessionApps = GetLastSessionApps(startupContext).ToArray();
			// Interop-only apps are last-session apps that are not browsable and that are not also
			// in the startup-flagged list. A non-browsable app that is also flagged to launch on
			// startup stays eligible.
			IToolbarApp[] interopOnlyApps = lastSessionApps.Where(app => !app.IsBrowsable).Except(apps).ToArray();

			// This set is taken from last-session apps only. An Online app that appears only in
			// the startup-flagged list is not in it, so that app is still launched.
			IToolbarApp[] selfLaunchedApps = lastSessionApps
				.Where(app => app.Type == AppType.Online || app.Type == AppType.Offline || app.AppKey == "Pandora" || app.AppKey == "TBNG-STATISTICS")
				.ToArray();

			// Last-session apps come before startup-flagged apps, so DistinctBy keeps the
			// last-session entry when both share an AppKey. The key TBNG-STATISTICS is always
			// removed here; LaunchToolbarHelperStep starts that app instead.
			IToolbarApp[] allAppsToLaunch =
				lastSessionApps
					.Concat(apps)
					.Where(x => x.AllowLaunch && x.AppKey != "TBNG-STATISTICS")
					.Except(interopOnlyApps)
					.Except(selfLaunchedApps)
					.DistinctBy(app => app.AppKey)
					.ToArray();

			LogApps(interopOnlyApps, "interop only applications will not be restarted");
			LogApps(selfLaunchedApps, "self launched applications will not be restarted");
			LogApps(allAppsToLaunch, "applications will be restarted");
			return allAppsToLaunch;
		}

		/// <summary>
		/// Writes nothing for an empty list, so a category with no apps leaves no log line.
		/// </summary>
		private static void LogApps(IToolbarApp[] apps, string text)
		{
			if (apps.Length == 0)
				return;
			Log.Info($"{apps.Length} {text}: {string.Join(", ", apps.Select(x => x.AppKey))}");
		}

		private void LaunchConcurrently(IToolbarApp[] allAppsToLaunch)
		{
			var desktopServices = allAppsToLaunch.Where(x => x.IsDesktopService).ToArray();
			// This sequence is lazy and is only evaluated when the array is built for
			// AutoLaunchApps.
			var restoredApps = allAppsToLaunch.Except(desktopServices);
			// The correlation context is captured on the calling thread and passed into each
			// LaunchTask, because the launch lambdas run later under the ordered launch manager.
			var correlationContext = LogContextExtensions.ExtractCorrelationContext();
			// Select is lazy, so each LaunchTask and its lambda is created only when the manager
			// enumerates the sequence.
			var launchDesktopServicesTask = desktopServices.Select(app =>
				new LaunchTask<string>(null, () =>
				{
					Log.InfoFormat("Auto starting desktop service {0}...", app.AppKey);
					return _launchService.LaunchApp(app,
						new LaunchParameters(LaunchReferrer.AutoLaunch));
				}, correlationContext));

			// Neither launch call is awaited. Perform can therefore return while both launches are
			// still running, and their outcomes are not observed here.
			TaskHelper.IgnoreAwait(_orderedAppLaunchManager.LaunchAppsWithoutStrategy(launchDesktopServicesTask));
			TaskHelper.IgnoreAwait(_autoLaunchAppsService.AutoLaunchApps(restoredApps.Cast<ILaunchable>().ToArray()));
		}

		private IEnumerable<IToolbarApp> GetLastSessionApps(StartupContext startupContext)
		{
			var currentToolbarSettings = startupContext.LastToolbarSettings;

			// The key Pandora is removed before lookup, so it is never resolved, restarted or
			// pruned from the settings.
			var existingAppKeys = currentToolbarSettings.ApplicationsToRestore.Where(x => x != "Pandora").ToArray();
			Log.InfoFormat("Running apps from the last session: {0}", string.Join(";", existingAppKeys)); 

			// load IToolbarApp for applications, where notFoundApps - apps exists in settings, but appsCache could not find it, maybe because of permission issue
			var foundApps = new List<IToolbarApp>();
			var applications = existingAppKeys
				.Select(appKey => new {App = _appsCache.GetAppOrNull(appKey), AppKey = appKey})
				.ToArray();

			var notFoundApps = new List<string>();
			foreach (var x in applications)
			{
				if (x.App != null)
				{
					foundApps.Add(x.App);
				}
				else
				{
					notFoundApps.Add(x.AppKey);
					Log.WarnFormat("Application '{0}' not found and will not be restarted, probably it's not permissioned anymore", x.AppKey);
				}
			}

			// The keys are pruned from the stored settings in the background without being
			// awaited. The apps returned by this call already leave them out.
			if (notFoundApps.Any())
			{
				// forget this app, because it's not accessible anymore
				Log.InfoFormat("Removing not found applications from restore list");
				// The update is applied to the settings the provider supplies, not to
				// startupContext.LastToolbarSettings. Any failure is only logged.
				TaskHelper.IgnoreAwait(_settingsProvider.UpdateSettings<ToolbarSettings>( x =>{
					x.ApplicationsToRestore = x.ApplicationsToRestore.Except(notFoundApps).ToArray();
					return x;
				}), Log, "Exception during saving toolbar settings");
			}

			return foundApps;
		}

		private static readonly ILog Log = LogManager.GetLogger<LaunchAppsStep>();
	}
}
