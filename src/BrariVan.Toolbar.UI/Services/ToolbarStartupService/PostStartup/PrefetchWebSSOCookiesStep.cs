/*
 * Prefetches WebSSO authentication cookies in background browser hosts, but only for a session
 * with a user who is not internal, in an environment that is not internal. Perform runs four skip
 * checks in order: internal environment, no session, internal user, and the command-line opt-out.
 * It then chooses the browser engines from the command line. Prefetch schedules one thread-pool
 * job that waits two hours and then authenticates each engine in turn. A failure for one engine is
 * logged and the loop moves on to the next engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
	internal class PrefetchWebSSOCookiesStep : IPostStartupStep
	{
		private readonly ICommandLineArguments _commandLineArguments;
		private readonly IWebBrowserHostCache _webBrowserHostCache;
		private readonly IBrowserEngineDescriptorsFactory _browserEngineDescriptorsFactory;
		private static readonly ILog Log = LogManager.GetLogger<PrefetchWebSSOCookiesStep>();

		public PrefetchWebSSOCookiesStep(ICommandLineArguments commandLineArguments, IWebBrowserHostCache webBrowserHostCache, IBrowserEngineDescriptorsFactory browserEngineDescriptorsFactory)
		{
			_commandLineArguments = commandLineArguments;
			_webBrowserHostCache = webBrowserHostCache;
			_browserEngineDescriptorsFactory = browserEngineDescriptorsFactory;
		}

		public Task Perform(StartupContext startupContext)
		{
			// The environment check runs before the session is read, so an internal environment is
			// skipped even when no session exists.
			if (startupContext.ToolbarContext.Location.Environment.IsInternal)
			{
				Log.InfoFormat("Skipping pre-fetching WebSSO cookies step because the environment is internal");
				return TaskHelper.CompletedTask;
			}

			var session = startupContext.ToolbarContext.Session;

			if (session == null)
			{
				Log.InfoFormat("Skipping pre-fetching WebSSO cookies step because there is no active session in Toolbar");
				return TaskHelper.CompletedTask;
			}

			if (session.IsUserInternal)
			{
				Log.InfoFormat("Skipping pre-fetching WebSSO cookies step because the current user is internal");
				return TaskHelper.CompletedTask;
			}

			if (_commandLineArguments.DisableWebSsoCookiePrefetch)
			{
				Log.InfoFormat("Skipping pre-fetching WebSSO cookies step because '/DisableWebSsoCookiePrefetch' flag specified in command line");
				return TaskHelper.CompletedTask;
			}

			var forceBrowserType = _commandLineArguments.ForceBrowserType;
			var forceBrowserVersionAlias = _commandLineArguments.ForceBrowserVersionAlias;

			// With no flags set, the array holds four descriptors in this order: LatestChromium,
			// PreviousChromium, DefaultIE, CompatibleIE. With only a version alias given, it holds
			// that Chromium version followed by the two IE descriptors, three in all.
			if (!forceBrowserType.HasValue)
				// This gives us Chromiums(Latest,Previous(or forced version)) + IEs as usual behavior
				Prefetch(startupContext, GetChromiums(forceBrowserVersionAlias).Concat(GetIEs()).ToArray());
			// This gives us only forced type
			else
			{
				Log.InfoFormat("Prefetching WebSSO cookies in {0} only because of '/ForceBrowserType' parameter", forceBrowserType);
				// With a forced type, the alias is passed along with it, and exactly one engine is
				// prefetched.
				Prefetch(startupContext, new[] { _browserEngineDescriptorsFactory.GetEngineDescriptor(forceBrowserType.Value, forceBrowserVersionAlias) });
			}

			return TaskHelper.CompletedTask;
		}

		/// <summary>
		/// This is a lazy iterator; it runs only when Perform calls ToArray.
		/// </summary>
		private IEnumerable<BrowserEngineDescriptor> GetIEs()
		{
			yield return _browserEngineDescriptorsFactory.DefaultIE;			
			yield return _browserEngineDescriptorsFactory.CompatibleIE;
		}

		/// <summary>
		/// A non-null alias replaces both the latest and the previous Chromium with the single
		/// requested version.
		/// </summary>
		private IEnumerable<BrowserEngineDescriptor> GetChromiums(string forceBrowserVersionAlias)
		{
			if (forceBrowserVersionAlias != null)
				yield return _browserEngineDescriptorsFactory.GetEngineDescriptor(
					BrowserEngineType.Chromium, forceBrowserVersionAlias);
			else
			{
				yield return _browserEngineDescriptorsFactory.LatestChromium;
				yield return _browserEngineDescriptorsFactory.PreviousChromium;
			}
		}

		/// <summary>
		/// Perform always passes at least one descriptor, so the empty-array check only applies to
		/// other callers.
		/// </summary>
		private void Prefetch(StartupContext startupContext, params BrowserEngineDescriptor[] browserEngineDescriptors)
		{
			if ((browserEngineDescriptors.Length == 0))
			{
				return;
			}

			Log.DebugFormat("Schedule pre-fetching WebSSO cookies");
			// The scheduled task is not awaited. Perform returns straight away, and the two-hour
			// delay and every prefetch happen later on the thread pool.
			TaskHelper.LogAndIgnoreExceptions(TaskHelper.ScheduleOnThreadPool(async () =>
			{
				// Pre-fetching is executed after 2 hours
				await Task.Delay(TimeSpan.FromHours(2));
				Log.DebugFormat("pre-fetching WebSSO cookies");

				foreach (var browserEngineDescriptor in browserEngineDescriptors)
				{
					// In case there is an issue pre-fetching one browser engine, we do not want to skip the subsequent prefetches
					await TaskHelper.LogAndIgnoreExceptions(AuthenticateBrowser(browserEngineDescriptor), Log,
						"Exception while pre-fetching WebSSO timeout extension cookies for {0}", browserEngineDescriptor);
				}
			}), Log, "Exception while pre-fetching WebSSO timeout extension cookies");
		}

		private async Task AuthenticateBrowser(BrowserEngineDescriptor browserEngineDescriptor)
		{
			Log.DebugFormat("pre-fetching WebSSO cookies for {0}", browserEngineDescriptor);
			// The host is requested with no-op progress and no cancellation. ConfigureAwait(false)
			// lets the continuations resume on any thread.
			await (await _webBrowserHostCache.GetHost(browserEngineDescriptor, NoOpLaunchProgress.Instance,CancellationToken.None).ConfigureAwait(false))
				.EnsureHasAuthenticationCookies()
				.ConfigureAwait(false);
			Log.InfoFormat("WebSSO cookies successfully prefetched in {0}", browserEngineDescriptor);
		}
	}
}
