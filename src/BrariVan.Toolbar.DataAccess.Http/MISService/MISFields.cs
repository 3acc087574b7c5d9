// ReSharper disable InconsistentNaming

namespace BrariVan.Toolbar.DataAccess.Http.MISService
{
    /// <summary>
    /// Field key strings for MIS event data; most are camelCase keys, and a constant's name does
    /// not always match its key.
    /// </summary>
    internal static class MISFields
    {
        /// <summary>
        /// EventName maps to the plain key name, not eventName.
        /// </summary>
        public const string EventName = "name";
        public const string Type = "type";
        public const string Result = "result";
        public const string Timestamp = "timestamp";
        public const string EventSource = "eventSource";
        public const string LoginType = "loginType";
        public const string LoginResult = "loginResult";
        /// <summary>
        /// The identity provider is sent under the short key idp.
        /// </summary>
        public const string IdentityProvider = "idp";
        public const string UpdateTimeMs = "updateTimeMs";
        public const string StartupTimeMs = "startupTimeMs";
        public const string AppNames = "appNames";
        public const string SearchQuery = "searchQuery";
        public const string Referrer = "referrer";
        public const string AppName = "appName";
        public const string AppKey = "appKey";
        public const string AppLocation = "appLocation";
        public const string StartPrepUpTimeMs = "startPrepUpTimeMs";
        public const string Reason = "reason";
        public const string SystemLocale = "systemLocale";
        public const string AvailableMemoryMB = "availableMemoryMB";
        public const string CPUSpec = "cpuSpec";
        public const string OSVersion = "osVersion";
        public const string OSSessionType = "osSessionType";
        public const string SystemDefaultBrowser = "systemDefaultBrowser";
        public const string AvailableFlashVersion = "availableFlashVersion";
        public const string AvailableJWSVersion = "availableJWSVersion";
        public const string AvailablePlugins = "availablePlugins";
        public const string SupportedDotNetVersion = "supportedDotNetVersion";
        /// <summary>
        /// Memory keys differ in unit casing: availableMemoryMB versus memoryFreeMb and
        /// memoryUsedMb.
        /// </summary>
        public const string MemoryFreeMb = "memoryFreeMb";
        public const string MemoryUsedMb = "memoryUsedMb";
        public const string TotalCpuUtilization = "totalCpuUtilization";
        public const string AppCpuUtilization = "appCpuUtilization";
        /// <summary>
        /// Latency and bandwidth keys carry their units, Ms and MbytesPerSec, in the key text.
        /// </summary>
        public const string NetworkLatencyRttMs = "networkLatencyRttMs";
        public const string NetworkBandwidthMbytesPerSec = "networkBandwidthMbytesPerSec";
        /// <summary>
        /// The key ends in uppercase URL: serverURL, not serverUrl.
        /// </summary>
        public const string ServerUrl = "serverURL";
        public const string UserName = "userName";
        public const string Details = "details";
        public const string PromoName = "promoName";
        /// <summary>
        /// The promo location is sent under the key url.
        /// </summary>
        public const string PromoLocation = "url";
        /// <summary>
        /// Referrer and PromoReferrer share the key referrer, so both name the same field in a
        /// payload.
        /// </summary>
        public const string PromoReferrer = "referrer";
        public const string ClientHostname = "clientHostname";
        public const string ClientIp = "clientIp";
        public const string ProxyType = "proxyType";
        public const string ProxyHost = "proxyHost";
        public const string ProxyPort = "proxyPort";
        /// <summary>
        /// Proxy authentication uses the unprefixed key useAuthentication, unlike the
        /// proxy-prefixed host, port and user name keys.
        /// </summary>
        public const string ProxyUseAuthentication = "useAuthentication";
        public const string ProxyUsername = "proxyUsername";
        /// <summary>
        /// The proxy domain key is just domain, without a proxy prefix.
        /// </summary>
        public const string ProxyDomain = "domain";
        public const string CertificateIssuer = "certificateIssuer";
        public const string CertificateThumbprint = "certificateThumbprint";
    }
}
