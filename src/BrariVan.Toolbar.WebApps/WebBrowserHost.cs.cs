/*
 * Wraps one out-of-process browser host, reached through an adapter, and builds browsers on it.
 * CreateWebBrowser takes a browser id from a preloaded-browser cache or a static generator, and
 * has the authenticator rewrite the URL. For authenticated apps it then queues behind any earlier
 * creation for the same host name. It creates the browser under a semaphore that also gates
 * preloads and authentication browsers, and registers the result in the browser cache. Most other
 * members forward straight to the adapter, and the authenticator is disposed once the Exited task
 * completes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.WebApps.BrowsersCache;
using BrariVan.Toolbar.WebBrowsers.Contracts;
// ReSharper disable MethodSupportsCancellation
// ReSharper disable ConsiderUsingConfigureAwait

namespace BrariVan.Toolbar.WebApps
{
	class WebBrowserHost : IWebBrowserHost, IBrowserCookieReceiver, IDisposable
	{
		private static readonly ILog Log = LogManager.GetLogger<WebBrowserHost>();

		/// <summary>
		/// This named null marks calls made for no particular app; GetAppLogFolder then falls back
		/// to the engine's log folder.
		/// </summary>
		private const string NullAppKey = null;
		/// <summary>
		/// Sizes handed to the preloaded-browser caches built in the constructor: the first for the
		/// blank-page default cache, the second for each application's cache.
		/// </summary>
		private const int DefaultBrowserCacheSize = 1;
		private const int ApplicationBrowserCacheSize = 1;
		/// <summary>
		/// Shared by CreateWebBrowser, PreloadWebBrowser and AuthenticateBrowser, so at most three
		/// of those adapter calls run at once on this host.
		/// </summary>
		private const int MaxConcurrentBrowserProcessCreates = 3;
		/// <summary>
		/// Static, so every host instance in the process draws browser ids from one sequence.
		/// </summary>
		private static readonly IdGenerator DefaultWebBrowserIdGenerator = new IdGenerator();

		private readonly IWebBrowserHostAdapter _webBrowserHostAdapter;
        private readonly IWebBrowserHostAuthenticator _webBrowserHostAuthenticator;
        private readonly IWebBrowserCache _webBrowserCache;
        private readonly IToolbarDirectoriesProvider _directoriesProvider;
		private readonly IAppCollectionPreloadedBrowsersCache _preloadedBrowsersCache;

		private readonly SemaphoreSlim _createWebBrowserSemaphore = new SemaphoreSlim(MaxConcurrentBrowserProcessCreates);
		/// <summary>
		/// Maps a URL host name to the completion task of the latest authenticated browser creation
		/// for it; access is guarded by locking the dictionary itself.
		/// </summary>
		private readonly Dictionary<string, Task> _createWebBrowserTasks = new Dictionary<string, Task>();

		/// <summary>
		/// Starts with an empty handler so OnRendererCrashed can raise it without a null check.
		/// </summary>
		public event Action<int, string, BrowserEngineDescriptor, WebBrowserRendererCrashInfoDto > RendererCrashed = (browserId, appKey, i, crashInfo) => { };

		public WebBrowserHost(
            IWebBrowserHostAdapter webBrowserHostAdapter,
            IWebBrowserHostAuthenticatorFactory webBrowserHostAuthenticatorFactory,
            BrowserEngineDescriptor engine,
            Task<int> exited,
            IWebBrowserCache webBrowserCache,
            IAppsCache appsCache,
            IToolbarDirectoriesProvider directoriesProvider)
		{
			Exited = exited;
            _webBrowserHostAdapter = webBrowserHostAdapter;
            // The authenticator gets AuthenticateBrowser as its callback, so authentication
            // browsers are created through this host and count against its semaphore.
            _webBrowserHostAuthenticator = webBrowserHostAuthenticatorFactory.Create(engine, AuthenticateBrowser);
            _webBrowserCache = webBrowserCache;
            _directoriesProvider = directoriesProvider;
            Engine = engine;

			// The default cache preloads a blank page under no app key; the factories below build
			// a cache per app key and URL for the collection cache to use.
			PreloadedBrowsersCache defaultWebBrowserCacheFactory() => 
				new PreloadedBrowsersCache(DefaultWebBrowserIdGenerator, this,
					"about:blank", NullAppKey, DefaultBrowserCacheSize);

			IPreloadedBrowsersCache WebBrowserCacheFactory(string url, string appKey) =>
				new PreloadedBrowsersCache(DefaultWebBrowserIdGenerator, this, url, appKey, ApplicationBrowserCacheSize);

			IAppPreloadedBrowsersCache WebAppBrowsersCacheFactory(string appKey) =>
				new AppPreloadedBrowsersCache(appKey, WebBrowserCacheFactory);

			// Built once per host and consulted by GetBrowserIdFromCache.
			_preloadedBrowsersCache = new AppCollectionPreloadedBrowserCache(appsCache, defaultWebBrowserCacheFactory(), WebAppBrowsersCacheFactory);

			// ContinueWith without options runs whether the exit task succeeds, faults or is
			// cancelled, so the authenticator is disposed in every case.
			exited.ContinueWith(t =>
			{
				Dispose();
			});
		}

		public string HostAddress => _webBrowserHostAdapter.HostAddress;
		public BrowserEngineDescriptor Engine { get; }

		public async Task ExecuteJavaScript(int browserId, string javaScript)
		{
			await _webBrowserHostAdapter.ExecuteJavaScript(browserId, javaScript);
		}

		public async Task Exit()
		{
			Log.InfoFormat("Exiting");

            // A failed Shutdown is only logged, so Exit still waits for the host to exit instead
            // of throwing.
            try
            {
                await _webBrowserHostAdapter.Shutdown();
            }
            catch (Exception e)
            {
                Log.WarnFormat("Exception while sending Shutdown to {0}", e, Engine);
            }

			await Exited.ConfigureAwait(false);

			Log.InfoFormat("Host exited");
		}

		public Task<int> Exited { get; }

		public void OnDialogClose(Guid dialogId, WebBrowserDialogResultStatus result)
		{
			_webBrowserHostAdapter.OnDialogClose(dialogId, result);
		}

		public void OnRendererCrashed(int browserId, WebBrowserRendererCrashInfoDto crashInfoDto)
		{
			// The lookup result is ignored; an unknown id leaves properties null and the event
			// receives a null app key.
			_webBrowserCache.TryGetProperties(browserId, out var properties);
			RendererCrashed(browserId, properties?.AppKey, Engine, crashInfoDto);
		}

		public async Task ForceCloseWebBrowser(int browserId)
		{
			await _webBrowserHostAdapter.ForceCloseWebBrowser(browserId);
		}

        public async Task SetCookie(Cookie cookie)
        {
            await _webBrowserHostAdapter.SetCookie(cookie);
        }
        
        public async Task DeleteCookie(string url, string name)
        {
            await _webBrowserHostAdapter.DeleteCookie(url, name);
        }

		public async Task<IWebBrowser> CreateWebBrowser(WebBrowserProperties properties,
			IProgress<IProgressStatus> progress,
			IPerformanceMonitor perfMonitor,
			CancellationToken cancellationToken)
		{
			Log.InfoFormat("Starting creating out-of-process web browser ({0})", properties);

			// Checked before an id is taken or authentication starts.
			cancellationToken.ThrowIfCancellationRequested();

			// The id may come from the preloaded cache or the generator; either way it is passed
			// on to the adapter's create call below.
			var browserId = await GetBrowserIdFromCache(properties)
				.WithWaitCancellation(cancellationToken)
				.ConfigureAwait(false);

			progress?.Report(ProgressStatus.Authenticating);

			var origUrl = properties.Url;
			// The authenticator returns the URL to load; the properties are rebuilt around it with
			// the other values copied, and the URL from before authentication is kept in
			// OrignalUrl.
			string authUrl = await _webBrowserHostAuthenticator.AuthenticateWebApp(properties, cancellationToken);
			properties = new WebBrowserProperties(authUrl, properties.AppKey, properties.AppName,
				properties.AppInstanceId, properties.NeedAuthentication, properties.SessionTimeout, properties.LaunchExclusively,
				properties.EnvironmentVariables, properties.ZoomScale, properties.AnalyticInjection);
			properties.OrignalUrl = origUrl;
			perfMonitor?.RecordStep("Authentication");

			progress?.Report(ProgressStatus.LoadingApplication);

			Task createWebBrowserTask = null;
			// Created on every call but published only on the authenticated path; the finally
			// block below completes it whatever the outcome.
			TaskCompletionSource createBrowserCompletion = new TaskCompletionSource();
			// Only apps needing authentication with an absolute URL are queued, and the URL tested
			// is the one returned by authentication.
			if (properties.NeedAuthentication && Uri.TryCreate(properties.Url, UriKind.Absolute, out var uri))
			{
				lock (_createWebBrowserTasks)
				{
					var host = uri.Host;
					// Takes the previous creation task for this host and puts its own in place,
					// forming a chain: if A, B and C start in that order for the same host name, B
					// waits for A and C waits for B.
					_createWebBrowserTasks.TryGetValue(host, out createWebBrowserTask);
					_createWebBrowserTasks[host] = createBrowserCompletion.Task;
				}
			}

			WebBrowserDto browserInfo;

			try
			{
				if (createWebBrowserTask != null)
				{
					// Waits for the previous creation on the same host to finish before starting;
					// because that task is completed in a finally, it finishes whether the earlier
					// creation succeeded or not.
					await createWebBrowserTask;
				}

				browserInfo = await CreateWebBrowser(browserId, properties, cancellationToken);
			}
			finally
			{
				// Runs even when creation throws or is cancelled, so a later creation for the same
				// host is not left waiting.
				createBrowserCompletion.TryComplete();
			}

			var browser = new WebBrowser(this, browserInfo);

			// Registered only after the adapter call succeeded; a failure above leaves nothing in
			// the cache.
			_webBrowserCache.AddBrowser(browserInfo.Id, browser, properties);

			perfMonitor?.RecordStep("Out-of-proc browser creation");

			Log.Info($"Out-of-process web browser created. Browser to App mapping {browserInfo.Id} - {properties.AppKey}");

			return browser;
		}

		private async Task<WebBrowserDto> CreateWebBrowser(int browserId, WebBrowserProperties properties, CancellationToken cancellationToken)
		{
			// Computed before the semaphore wait; a null app key selects the engine log folder.
			var logFolder = GetAppLogFolder(properties.AppKey);

			// Cancellation can end this wait; because WaitAsync sits outside the try, Release runs
			// only after a slot was actually taken.
			await _createWebBrowserSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);

			try
			{
				return await _webBrowserHostAdapter.CreateWebBrowser(browserId, properties, logFolder, cancellationToken).ConfigureAwait(false);
			}
			finally
			{
				_createWebBrowserSemaphore.Release();
			}
		}

		public async Task CloseWebBrowser(int browserId)
		{
			await _webBrowserHostAdapter.CloseWebBrowser(browserId);
		}

		private async Task<int> GetBrowserIdFromCache(WebBrowserProperties properties)
		{
			// URLs with the chrome scheme always get a fresh id and never use a preloaded browser.
			if (Uri.TryCreate(properties.Url, UriKind.Absolute, out var uri)
				&& string.Compare(uri.Scheme, "chrome", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				return DefaultWebBrowserIdGenerator.GetNextId();
			}

			// On a cache hit the id arrives as a task and is awaited here; on a miss a fresh id is
			// generated.
			if (_preloadedBrowsersCache.TryGetBrowserId(properties, out var browserIdTask))
			{
				return await browserIdTask;
			}

			return DefaultWebBrowserIdGenerator.GetNextId();
		}

		public async Task<int> PreloadWebBrowser(int browserId, string preloadUrl, string appKey, CancellationToken cancellationToken)
		{
			// The cancellation token only bounds the wait for a semaphore slot; it is not passed
			// to the adapter's preload call.
			await _createWebBrowserSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
			try
			{
				var logFolder = GetAppLogFolder(appKey);
				return await _webBrowserHostAdapter.PreloadWebBrowser(browserId, preloadUrl, appKey, logFolder);
			}
			finally
			{
				_createWebBrowserSemaphore.Release();
			}
		}

        public async Task EnsureHasAuthenticationCookies()
        {
            await _webBrowserHostAuthenticator.EnsureHasAuthenticationCookies(CancellationToken.None);
        }

        public void OnCommandMenuItemExecuted(string itemKey)
		{
			_webBrowserHostAdapter.OnCommandMenuItemExecuted(itemKey);
		}

		public void OnApplicationVersionUpdated(int browserId)
		{
			_webBrowserHostAdapter.OnApplicationVersionUpdated(browserId);
		}

		public void NotifyPreferenceUpdated(PreferenceUpdateDto update)
		{
			_webBrowserHostAdapter.OnPreferenceUpdated(update);
		}

		public void CancelDownload(int browserId, uint downloadId)
		{
			_webBrowserHostAdapter.CancelDownload(browserId, downloadId);
		}

		/// <summary>
		/// True only between AddBrowser in CreateWebBrowser and the browser's Closed event removing
		/// it from the cache.
		/// </summary>
		public bool HasBrowserWithId(int browserId)
		{
			return _webBrowserCache.TryGetValue(browserId, out _);
		}

		public Task<SecureString> NavigateAndReadCookie(string startingUrl, string endingUrlRegex, string cookieName, 
			bool deleteCookieOnCompletion, CancellationToken cancellationToken)
		{
			// Uses a fresh id and the engine-level log folder, and does not take the creation
			// semaphore.
			var parameters = new NavigateAndReadCookieParametersDto
			{
				StartingUrl = startingUrl,
				EndingUrlRegex = endingUrlRegex,
				CookieName = cookieName,
				DeleteCookieOnCompletion = deleteCookieOnCompletion,
				BrowserId = DefaultWebBrowserIdGenerator.GetNextId(),
				LogFolder = GetAppLogFolder(NullAppKey),
			};
			return _webBrowserHostAdapter.NavigateAndReadCookie(parameters, cancellationToken);
		}

		/// <summary>
		/// Do not use standard reuse of out-of-process browser proccess for authentication.
		/// Authentication should be performed on a separate browser instace every time
		/// </summary>
		private async Task<SecureString> AuthenticateBrowser(string authenticationUrl, CancellationToken cancellationToken)
		{
			// The id comes from the same static generator as other browsers, and the adapter call
			// below counts against the same three-slot semaphore as browser creation.
			var browserId = DefaultWebBrowserIdGenerator.GetNextId();

			Log.DebugFormat($"{Engine}: authenticating by browser {browserId}");

			await _createWebBrowserSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);

			try
			{
				var parameters = new AuthenticationParametersDto
				{
					BrowserId = browserId,
					AuthenticatedUrl = authenticationUrl,
					LogFolder = GetAppLogFolder(NullAppKey),
				};

				// The cookie comes back to the authenticator as a SecureString; the semaphore slot
				// is released even if this call throws or is cancelled.
				var authenticationCookie = await _webBrowserHostAdapter.AuthenticateWebBrowser(parameters, cancellationToken);

				Log.DebugFormat($"{Engine}: authentication complete by browser {browserId}");

				return authenticationCookie;
			}
			finally
			{
				_createWebBrowserSemaphore.Release();
			}
		}

		private string GetAppLogFolder(string appKey)
		{
			// For example, an app key selects that app's log directory, while NullAppKey selects
			// the Chromium log folder for Engine.Id.
			return appKey != null ? _directoriesProvider.GetAppLogDirectory(appKey) : _directoriesProvider.GetChromiumLogFolder(Engine.Id);
		}

		/// <summary>
		/// Called when the Exited task completes and can also be called directly; only the
		/// authenticator is released here.
		/// </summary>
		public void Dispose()
		{
			_webBrowserHostAuthenticator.Dispose();
		}
	}
}
