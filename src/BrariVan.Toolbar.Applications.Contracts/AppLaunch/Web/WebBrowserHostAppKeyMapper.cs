/*
 * Maps each browser engine type to the fixed string key of the app that hosts it, and can return a
 * fallback key instead of throwing for a type with no case.
 */
using System;

using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web
{
    public static class WebBrowserHostAppKeyMapper
    {
        /// <summary>
        /// Every engine type needs a case here. An unlisted value throws
        /// ArgumentOutOfRangeException, or returns "UnknownWebEngine" when throwOnError is false.
        /// </summary>
        public static string GetHostAppKey(BrowserEngineType engineType, bool throwOnError = true)
        {
            switch (engineType)
            {
                case BrowserEngineType.WebView2:
                    return "WebView2Host";
                case BrowserEngineType.InternetExplorer:
                    return "IEHost";
                // The compatible engine gets its own key, separate from the plain InternetExplorer
                // key.
                case BrowserEngineType.InternetExplorerCompatible:
                    return "LegacyIEHost";
                case BrowserEngineType.Chromium:
                    return "ChromiumHost";
                default:
                    if (throwOnError)
                    {
                        throw new ArgumentOutOfRangeException(nameof(engineType), engineType, null);
                    }

                    // This fallback is one constant, so every unmapped engine type yields the same
                    // key.
                    return "UnknownWebEngine";
            }
        }
    }
}
