/*
 * Wraps a full MISServiceClient that it builds and owns, and sends four lifecycle calls through
 * it. Those calls return the inner client's task as is. The other methods return an
 * already-completed task and ignore their arguments. The only state is the inner client, whose
 * event source is fixed in the constructor before any call can pass through.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.Certificates;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.MISService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UserSettings;
using ShutdownReason = BrariVan.Toolbar.DataAccess.Analytic.ShutdownReason;

namespace BrariVan.Toolbar.Lite.DataAccess.Services.MISService
{
	/// <summary>
	/// Forwards app launch, failure, close and launch-tech events to the full client, tagged with
	/// event source NG_LITE. All other telemetry is dropped.
	/// </summary>
	internal class LiteMISServiceClient : IMISServiceClient
	{
		/// <summary>
		/// Private and assigned only in the constructor, so nothing else can swap the inner client
		/// or change its event source.
		/// </summary>
		private readonly MISServiceClient _misServiceClient;

		public LiteMISServiceClient(IHttpClientFactory httpClientFactory, IToolbarContext toolbarContext, IJsonSerializer jsonSerializer, IToolbarVersionProvider versionProvider, IFeatureFlagManager featureFlagManager, IWebSsoCookieAppender webSsoCookieAppender)
		{
			// All six dependencies are passed straight through. This class uses none of them
			// itself.
			_misServiceClient = new MISServiceClient(httpClientFactory, toolbarContext, jsonSerializer, versionProvider, featureFlagManager, webSsoCookieAppender);
			// Must be set before any forwarded call, so that events from this edition are told
			// apart from the desktop toolbar.
			_misServiceClient.EventSource = "NG_LITE";
		}

		public Task RegisterAppLaunched(IMISAppLaunchEvent evt)
		{
			// The inner task is returned without await, so any fault reaches the caller unchanged
			// and no extra async state machine is added.
			return _misServiceClient.RegisterAppLaunched(evt);
		}

		public Task RegisterAppFailedToStart(string appName, string appKey, string appInstanceId, string reason)
		{
			// Failure reasons pass through as given. Nothing here checks for null or empty
			// strings.
			return _misServiceClient.RegisterAppFailedToStart(appName, appKey, appInstanceId, reason);
		}

		public Task RegisterAppClosed(string appName, string appKey, string appInstanceId, int exitCode, AppClosingReason reason)
		{
			// The exit code and closing reason go through unchanged. A nonzero code is not treated
			// specially at this level.
			return _misServiceClient.RegisterAppClosed(appName, appKey, appInstanceId, exitCode, reason);
		}

		public Task RegisterAppLaunchTech(MISAppLaunchTechEvent evt)
		{
			return _misServiceClient.RegisterAppLaunchTech(evt);
		}

		/// <summary>
		/// Everything from here down is accepted and dropped without any network call.
		/// </summary>
		public Task RegisterFeaturedAppCall(string name, string location)
		{
			// A completed task lets awaiting callers continue at once, with no network round trip
			// and no error path.
			return TaskHelper.CompletedTask;
		}

		/// <summary>
		/// None of these arguments are read or checked, so null arrays or a null videoAdapterInfo
		/// are accepted silently.
		/// </summary>
		public Task RegisterSystemSpec(long availableMemoryMb, string processor, string osVersion, string culture, string defaultBrowser, string flashVersion, string dotNetVersion, string availableJWSVersion, string availablePlugins, string osSessionType, bool? autostartEnabled, string[] adobeReaderVersions, string[] dotNetUpdates, IVideoAdapterInfo videoAdapterInfo, string windowsTheme)
		{
			return TaskHelper.CompletedTask;
		}

		public Task RegisterSystemUtilization(double networkBandwidthMbytesPerSec, long networkLatencyRttMs)
		{
			return TaskHelper.CompletedTask;
		}

		public Task RegisterUserProxy(ProxySettings proxySettings, ICertificateInfo certificate)
		{
			return TaskHelper.CompletedTask;
		}


		/// <summary>
		/// Window state changes are not reported in this edition.
		/// </summary>
		public Task RegisterToolbarWindowStateEvent(ToolbarWindowState state)
		{
			return TaskHelper.CompletedTask;
		}

		public Task RegisterToolbarLaunchedEvent(TimeSpan toolbarUpdateDuration, TimeSpan userInteractionTime)
		{
			return TaskHelper.CompletedTask;
		}
		/// <summary>
		/// Login results are dropped whatever their outcome, including failures, so this client
		/// records no login events.
		/// </summary>
		public Task RegisterLoginEvent(LoginType loginType, LoginResult loginResult, WebSsoConnectionType? connectionType, IdentityProviderType? identityProviderType)
		{
			return TaskHelper.CompletedTask;
		}

		public Task RegisterSendLogs(IEnumerable<string> appNames)
		{
			return TaskHelper.CompletedTask;
		}

		public Task RegisterSearchEvent(string queryString, SearchReferrer referrer)
		{
			return TaskHelper.CompletedTask;
		}

		/// <summary>
		/// Unlike the other dropped calls, this one returns a value that callers can inspect.
		/// </summary>
		public Task<bool> RegisterToolbarClosed(long upTimeMs, ShutdownReason shutdownReason, bool gracefully)
		{
			// Returns false for the closing report, because nothing was actually sent.
			return Task.FromResult(false);
		}

		/// <summary>
		/// Callers that leave out upTimeMs get 0, which is ignored here like every other argument.
		/// </summary>
		public Task RegisterPreviousToolbarClosed(Guid sessionId, ShutdownReason shutdownReason, bool gracefully, DateTime closeDate, long upTimeMs = 0)
		{
			return TaskHelper.CompletedTask;
		}

		public Task RegisterInactivityEvent(string appName, InactivityEventType eventType)
		{
			return TaskHelper.CompletedTask;
		}
	}
}
