/*
 * Exposes the current user's Internet Explorer proxy settings as static queries. The static
 * constructor reads the settings once and caches them. If that read throws, the error is logged
 * and the cache stays null. After that, AutoDetectConfiguration reports true and the proxy and
 * bypass strings come back empty. PacFileAddress works differently: it reads the settings afresh
 * on each call instead of using the cache, and returns an empty string when that read throws.
 */
using System;
using Common.Logging;
using BrariVan.Toolbar.Foundation.WinHTTP;

namespace BrariVan.Toolbar.Foundation.WinHTTP
{
    public class SystemInfo
    {
        private static readonly ILog Log = LogManager.GetLogger<SystemInfo>();
        /// <summary>
        /// Null means the one-time read in the static constructor failed; nothing assigns it
        /// afterwards.
        /// </summary>
        private static readonly NativeMethods.CurrentUserIEProxyConfigiration? _ieProxyConfigForCurrentUser;

        static SystemInfo()
        {
            _ieProxyConfigForCurrentUser = null;
            try
            {
                _ieProxyConfigForCurrentUser = NativeMethods.GetIEProxyConfigForCurrentUser();
            }
            catch (Exception exception)
            {
                Log.Error("Can not get ie proxy settings for current user", exception);
            }
        }

        public static bool AutoDetectConfiguration()
        {
            if (_ieProxyConfigForCurrentUser != null)
            {
                return _ieProxyConfigForCurrentUser.Value.AutoDetect;
            }
            return true;
        }

        public static string PacFileAddress()
        {
            try
            {
                return NativeMethods.GetIEProxyConfigForCurrentUser().AutoConfigUrl;
            }
            catch (Exception exception)
            {
                Log.Error("Can not get ie proxy settings for current user", exception);
                return string.Empty;
            }
        }

        public static string ProxyString()
        {
            if (_ieProxyConfigForCurrentUser != null)
            {
                return _ieProxyConfigForCurrentUser.Value.Proxy;
            }

            return string.Empty;
        }

        public static string ProxyByPassString()
        {
            if (_ieProxyConfigForCurrentUser != null)
            {
                return _ieProxyConfigForCurrentUser.Value.ProxyBypass;
            }

            return string.Empty;
        }
    }
}
