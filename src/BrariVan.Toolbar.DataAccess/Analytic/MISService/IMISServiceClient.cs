/*
 * Asynchronous registration calls for app launches, failures and closes, toolbar lifecycle and
 * window state, logins, searches, proxy settings and system details. Each method returns a Task,
 * so callers decide whether to await it.
 */
using BrariVan.Toolbar.DataAccess.Certificates;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.UserSettings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.Analytic.MISService
{
    public interface IMISServiceClient
    {
        Task RegisterAppLaunched(IMISAppLaunchEvent evt);

        Task RegisterAppFailedToStart(string appName, string appKey, string appInstanceId, string reason);

        Task RegisterAppClosed(string appName, string appKey, string appInstanceId, int exitCode, AppClosingReason reason);

        Task RegisterFeaturedAppCall(string promoName, string location);

        Task RegisterAppLaunchTech(MISAppLaunchTechEvent evt);

        /// <summary>
        /// Takes a flat snapshot of the machine. autostartEnabled is nullable, so a missing value
        /// can be passed as null. The two string arrays can carry several Adobe Reader versions and
        /// .NET updates.
        /// </summary>
        Task RegisterSystemSpec(long availableMemoryMb,
                                      string processor,
                                      string osVersion,
                                      string culture,
                                      string defaultBrowser,
                                      string flashVersion,
                                      string dotNetVersion,
                                      string availableJWSVersion,
                                      string availablePlugins,
                                      string osSessionType,
                                      bool? autostartEnabled,
                                      string[] adobeReaderVersions,
                                      string[] dotNetUpdates,
                                      IVideoAdapterInfo videoAdapterInfo,
                                      string windowsTheme);

        Task RegisterSystemUtilization(double networkBandwidthMbytesPerSec,
                                             long networkLatencyRttMs);

        /// <summary>
        /// Pairs the proxy settings with a certificate's issuer and thumbprint, as exposed by
        /// ICertificateInfo.
        /// </summary>
        Task RegisterUserProxy(ProxySettings proxySettings, ICertificateInfo certificate);

        Task RegisterToolbarWindowStateEvent(ToolbarWindowState state);

        Task RegisterToolbarLaunchedEvent(TimeSpan toolbarUpdateDuration, TimeSpan userInteractionTime);

        /// <summary>
        /// connectionType and identityProviderType are nullable, so a login can be registered
        /// without them.
        /// </summary>
        Task RegisterLoginEvent(LoginType loginType,
                                      LoginResult loginResult,
                                      WebSsoConnectionType? connectionType,
                                      IdentityProviderType? identityProviderType);

        Task RegisterSendLogs(IEnumerable<string> appNames);

        Task RegisterSearchEvent(string queryString, SearchReferrer referrer);

        /// <summary>
        /// This is the only method here that yields a bool. gracefully defaults to true, so callers
        /// that omit it report a graceful close.
        /// </summary>
        Task<bool> RegisterToolbarClosed(long upTimeMs, ShutdownReason shutdownReason, bool gracefully = true);

        /// <summary>
        /// Reports the close of a session identified by sessionId, using a close date supplied by
        /// the caller. upTimeMs defaults to 0 when it is omitted.
        /// </summary>
        Task RegisterPreviousToolbarClosed(Guid sessionId, ShutdownReason shutdownReason, bool gracefully, DateTime closeDate, long upTimeMs = 0);

        Task RegisterInactivityEvent(string appName, InactivityEventType eventType);
    }
}
