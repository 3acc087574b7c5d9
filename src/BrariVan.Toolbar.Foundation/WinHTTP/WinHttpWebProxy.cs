/*
 * Implements IWebProxy on top of WinHTTP automatic proxy resolution, either by auto-discovery over
 * DHCP and DNS or from a given PAC file address. The constructor opens a WinHTTP session once and
 * Dispose releases it; each GetProxy call passes that session and the stored options to resolve
 * one destination. When resolution throws, reports no proxy, or yields no usable entry, the
 * destination itself comes back, and IsBypassed relies on that equality.
 */
using System;
using System.Linq;
using System.Net;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.WinHTTP
{
    public class WinHttpWebProxy : IWebProxy, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<WinHttpWebProxy>();
        
        private readonly NativeMethods.SafeInternetHandle _session;
        /// <summary>
        /// Not readonly because GetProxyForUrl takes it by ref.
        /// </summary>
        private NativeMethods.AutoProxyOptions _autoProxyOptions;

        public WinHttpWebProxy(string userAgent, Uri pacFileAddress) : this(userAgent,
            CreateAutoProxyOptionsForPacFile(pacFileAddress))
        {
        }

        public WinHttpWebProxy(string userAgent) : this(userAgent, CreateAutoDiscoverAutoProxyOptions())
        {
        }

        private static NativeMethods.AutoProxyOptions CreateAutoDiscoverAutoProxyOptions()
        {
            return new NativeMethods.AutoProxyOptions
            {
                AutoConfigUrl = null,
                Flags = NativeMethods.AutoProxyFlags.AutoDetect |
                        NativeMethods.AutoProxyFlags.RunInProcess, //Using WinHttp for detecting proxy 
                AutoDetectFlags = NativeMethods.AutoDetectType.Dhcp | NativeMethods.AutoDetectType.DnsA,
                AutoLogonIfChallenged = true
            };
        }

        private static NativeMethods.AutoProxyOptions CreateAutoProxyOptionsForPacFile(Uri pacFileAddress)
        {
            return new NativeMethods.AutoProxyOptions
            {
                AutoConfigUrl = pacFileAddress.ToString(),
                // Get the PAC file
                Flags = NativeMethods.AutoProxyFlags.AutoProxyConfigUrl | NativeMethods.AutoProxyFlags.RunInProcess,
                AutoDetectFlags = NativeMethods.AutoDetectType.None,
                AutoLogonIfChallenged = true
            };
        }

        /// <summary>
        /// Both public constructors funnel here. If opening the session throws, the error is logged
        /// and rethrown, so no instance is created without a session.
        /// </summary>
        private WinHttpWebProxy(string userAgent, NativeMethods.AutoProxyOptions options)
        {
            _autoProxyOptions = options;

            try
            {
                _session = NativeMethods.Open(userAgent, NativeMethods.AccessType.DefaultProxy, null, null, 0);
            }
            catch(Exception ex)
            {
                Log.ErrorFormat("Can not open WinInet session", ex);
                throw;
            }
        }

        public Uri GetProxy(Uri destination)
        {
            var normalizedUri = NormalizeUri(destination);
            
            NativeMethods.ProxyInfo proxyInfo;
            try
            {
                proxyInfo = NativeMethods.GetProxyForUrl(_session, normalizedUri.ToString(), ref _autoProxyOptions);
            }
            catch (Exception ex)
            {
                Log.WarnFormat("Can not resolve proxy for {0}", ex, destination);
                return destination;
            }

            if(proxyInfo.AccessType == NativeMethods.AccessType.NoProxy)
                return destination;

            var proxies = (proxyInfo.Proxy ?? string.Empty).Split(';');
            foreach(var proxy in proxies)
            {
                if(Uri.TryCreate(Normalize(proxy), UriKind.RelativeOrAbsolute, out var proxyUri))
                    return proxyUri;
            }

            Log.InfoFormat("Can not find proxy url for url {0}. WinHTTP variants: {1}", destination, proxyInfo);
            return destination;
        }

        private Uri NormalizeUri(Uri destination)
        {
            if (destination.Scheme == "wss")
                return new UriBuilder(destination) {Scheme = "https"}.Uri;

            if (destination.Scheme == "ws")
                return new UriBuilder(destination) {Scheme = "http"}.Uri;

            return destination;
        }

        private static string Normalize(string proxy)
        {
            if(!string.IsNullOrWhiteSpace(proxy) && !proxy.Contains("://"))
                return "http://" + proxy;

            return proxy;
        }

        public bool IsBypassed(Uri host)
        {
            // A host counts as bypassed whenever GetProxy hands back the host itself, which
            // includes failed resolution. Uri's == compares the URIs by value.
            return GetProxy(host) == host;
        }

        public ICredentials Credentials { get; set; }

        /// <summary>
        /// Releases the session handle opened in the constructor.
        /// </summary>
        public void Dispose()
        {
            _session.Dispose();
        }
    }
}
