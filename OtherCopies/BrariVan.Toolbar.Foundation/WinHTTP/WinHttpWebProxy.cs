/*
 * Resolves the proxy for a given address by asking WinHTTP, so it can be used wherever a
 * System.Net IWebProxy is accepted. Each instance opens one WinHTTP session and fixes its
 * auto-proxy options at construction: either a given PAC file URL or automatic discovery. GetProxy
 * maps ws/wss to http/https, asks WinHTTP for the proxy list and returns the first entry that
 * parses as a URI. On a lookup failure, or when no proxy applies, it returns the destination
 * itself, and IsBypassed relies on exactly that. Dispose closes the session.
 */
using System;
using System.Net;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.WinHTTP
{
    /// <summary>
    /// Provides configured http proxy for WebSocket4Net
    /// </summary>
    public class WinHttpWebProxy : IWebProxy, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<WinHttpWebProxy>();

        private readonly NativeMethods.SafeInternetHandle _session;
        /// <summary>
        /// Not readonly because GetProxyForUrl takes it by ref.
        /// </summary>
        private NativeMethods.AutoProxyOptions _autoProxyOptions;

        public WinHttpWebProxy(string userAgent, Uri pacFileAddress) 
            : this(userAgent, CreateAutoProxyOptionsForPacFile(pacFileAddress))
        {
        }

        public WinHttpWebProxy(string userAgent)
            : this(userAgent, CreateAutoDiscoverAutoProxyOptions())
        {
        }

        /// <summary>
        /// Discovery mode: there is no config URL, and WinHTTP looks for the script through DHCP
        /// and DNS A lookups and runs it in-process.
        /// </summary>
        private static NativeMethods.AutoProxyOptions CreateAutoDiscoverAutoProxyOptions()
        {
            var autoProxyOptions = new NativeMethods.AutoProxyOptions
            {
                AutoConfigUrl = null,
                Flags = NativeMethods.AutoProxyFlags.AutoDetect | NativeMethods.AutoProxyFlags.RunInProcess,
                AutoDetectFlags = NativeMethods.AutoDetectType.Dhcp | NativeMethods.AutoDetectType.DnsA,
                AutoLogonIfChallenged = true,
            };
            return autoProxyOptions;
        }

        private static NativeMethods.AutoProxyOptions CreateAutoProxyOptionsForPacFile( Uri pacFileAddress)
        {
            var autoProxyOptions = new NativeMethods.AutoProxyOptions
            {
                AutoConfigUrl = pacFileAddress.ToString(),
                Flags = NativeMethods.AutoProxyFlags.AutoProxyConfigUrl | NativeMethods.AutoProxyFlags.RunInProcess,
                AutoDetectFlags = NativeMethods.AutoDetectType.None,
                AutoLogonIfChallenged = true,
            };
            return autoProxyOptions;
        }

        /// <summary>
        /// Both public constructors end here. If opening the session throws, the exception is
        /// logged and rethrown, so no instance is built without a session.
        /// </summary>
        private WinHttpWebProxy(string userAgent, NativeMethods.AutoProxyOptions options)
        {
            _autoProxyOptions = options;
            try
            {
                _session = NativeMethods.Open(
                    userAgent,
                    NativeMethods.AccessType.DefaultProxy,
                    null,
                    null,
                    0);
            }
            catch (Exception exception)
            {
                Log.ErrorFormat("Can not open WinInet session", exception);
                throw;
            }
        }

        public Uri GetProxy(Uri destination)
        {
            var destinationUri = NormalizeUri(destination);
            NativeMethods.ProxyInfo proxyInfo;
            try
            {
                proxyInfo = NativeMethods.GetProxyForUrl(_session, destinationUri.ToString(), ref _autoProxyOptions);
            }
            catch (Exception exception)
            {
                Log.WarnFormat("Can not resolve proxy for {0}", exception, destination);
                return destination;
            }

            // Returning the destination unchanged is what tells IsBypassed that no proxy is used.
            if (proxyInfo.AccessType == NativeMethods.AccessType.NoProxy)
            {
                return destination;
            }

            var proxies = (proxyInfo.Proxy ?? string.Empty).Split(';');
            foreach (var proxy in proxies)
            {
                Uri proxyUri;
                if (Uri.TryCreate(Normalize(proxy), UriKind.RelativeOrAbsolute, out proxyUri))
                {
                    return proxyUri;
                }
            }

            Log.InfoFormat("Can not find proxy url for url {0}. WinHTTP variants: {1}", destination, proxyInfo);
            return destination;
        }

        private Uri NormalizeUri(Uri destination)
        {
            if (destination.Scheme == "wss")
            {
                return new UriBuilder(destination) {Scheme = "https"}.Uri;
            }
            else if (destination.Scheme == "ws")
            {
                return new UriBuilder(destination) { Scheme = "http" }.Uri;
            }

            return destination;
        }

        private static string Normalize(string proxy)
        {
            return string.IsNullOrWhiteSpace(proxy) || proxy.Contains("://")
                ? proxy
                : "http://" + proxy;
        }

        /// <summary>
        /// True whenever GetProxy hands back the host itself, which includes both no-proxy answers
        /// and failed lookups.
        /// </summary>
        public bool IsBypassed(Uri host)
        {
            return GetProxy(host) == host;
        }

        public ICredentials Credentials { get; set; }

        public void Dispose()
        {
            _session.Dispose();
        }
    }
}
