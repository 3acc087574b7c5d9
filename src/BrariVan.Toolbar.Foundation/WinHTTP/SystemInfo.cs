/*
 * Reports the current user's Internet Explorer proxy settings. The static constructor reads them
 * once and caches the result; if that read throws, the error is logged and the cache stays null,
 * so AutoDetectConfiguration reports true and the proxy and bypass strings come back empty.
 * PacFileAddress instead queries the settings on every call and returns an empty string on
 * failure.
 */
using System;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.WinHTTP
{
    public class SystemInfo
    {
        private static readonly NativeMethods.CurrentUserIEProxyConfigiration? _ieProxyConfigForCurrentUser;

        private static readonly ILog Log = LogManager.GetLogger<SystemInfo>();

        static SystemInfo()
        {
            try
            {
                _ieProxyConfigForCurrentUser = NativeMethods.GetIEProxyConfigForCurrentUser();
            }
            catch (Exception ex)
            {
                Log.Error("Can not get ie proxy settings for current user", ex);
            }
        }

        public static bool AutoDetectConfiguration()
        {
            return _ieProxyConfigForCurrentUser?.AutoDetect ?? true;
        }

        public static string PacFileAddress()
        {
            try
            {
                // Because this value is not cached, changes made to the settings after startup
                // show up here.
                return NativeMethods.GetIEProxyConfigForCurrentUser().AutoConfigUrl;
            }
            catch (Exception ex)
            {
                Log.Error("Can not get ie proxy settings for current user", ex);
                return string.Empty;
            }
        }

        public static string ProxyString()
        {
            return _ieProxyConfigForCurrentUser.HasValue ? _ieProxyConfigForCurrentUser.Value.Proxy : string.Empty;
        }

        public static string ProxyByPassString()
        {
            return _ieProxyConfigForCurrentUser.HasValue ? _ieProxyConfigForCurrentUser.Value.ProxyBypass : string.Empty;
        }
    }
}
