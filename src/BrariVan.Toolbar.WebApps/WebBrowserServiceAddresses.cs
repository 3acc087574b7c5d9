using System;
using System.Diagnostics;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.WebApps
{
    internal static class WebBrowserServiceAddresses
    {
        public static string GetCallbackAddress(BrowserEngineDescriptor engineDescriptor)
        {
            return GetAddress($"{GetBrowserSegment(engineDescriptor)}/callback");
        }

        public static string GetHostAddress(BrowserEngineDescriptor engineDescriptor)
        {
            return GetAddress(GetBrowserSegment(engineDescriptor));
        }

        private static string GetBrowserSegment(BrowserEngineDescriptor engineDescriptor)
        {
            return $"{engineDescriptor.Type}/{Uri.EscapeUriString(engineDescriptor.Id)}";
        }

        private static string GetAddress(string customSegment)
        {
            // The whole string is lowercased, so ids differing only in case map to the same
            // address.
            return $"net.pipe://autobahn/toolbar/{Process.GetCurrentProcess().Id}/webbrowsers/{customSegment}".ToLowerInvariant();
        }
    }
}
