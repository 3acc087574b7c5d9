using System;
using System.Web;
using Common.Logging;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.Common
{
    /// <summary>
    /// Reads the toolbar's launch-app direct links ("scheme:launchApp?appKey=...&amp;appParams=...",
    /// read the way the toolbar's UriActionExecutionService reads them) opened from a browser, and
    /// turns them into the web app's own address with the link's parameters applied.
    /// </summary>
    public class DirectLinkHandler : IDirectLinkHandler
    {
        private static readonly ILog Log = LogManager.GetLogger<DirectLinkHandler>();

        // The toolbar's DirectLinkActions.LaunchApp and DirectLinkParameters.AppKey / AppParams.
        private const string LaunchAppAction = "launchApp";
        private const string AppKeyParameter = "appKey";
        private const string AppParamsParameter = "appParams";

        private readonly IWebAppDetailsProvider _webAppDetailsProvider;

        public DirectLinkHandler(IWebAppDetailsProvider webAppDetailsProvider)
        {
            _webAppDetailsProvider = webAppDetailsProvider;
        }

        public bool TryHandleDirectLink(string originalLink, out string convertedLink)
        {
            convertedLink = null;
            var details = GetWebAppDetailsForLink(originalLink);
            if (string.IsNullOrEmpty(details?.LocationAddress))
            {
                return false;
            }

            // As a direct-link web app launch does: the parameters go into the query, before any fragment.
            convertedLink = details.LocationAddress;
            var appParams = HttpUtility.ParseQueryString(new Uri(originalLink).Query)[AppParamsParameter];
            if (!string.IsNullOrEmpty(appParams))
            {
                var index = convertedLink.Contains("#") ? convertedLink.IndexOf("#") : convertedLink.Length;
                convertedLink = convertedLink.Insert(index, (convertedLink.Substring(0, index).Contains("?") ? "&" : "?") + appParams);
            }

            return true;
        }

        public bool TryGetDefaultSizeForApplicationDirectLink(string originalLink, out int width, out int height, out WebAppDetailsForPopupDto webAppDetails)
        {
            webAppDetails = GetWebAppDetailsForLink(originalLink);
            width = webAppDetails?.Width ?? 0;
            height = webAppDetails?.Height ?? 0;
            return width > 0 && height > 0;
        }

        public WebAppDetailsForPopupDto GetWebAppDetailsForLink(string originalLink)
        {
            var appKey = GetLaunchAppKey(originalLink);
            if (appKey == null)
            {
                return null;
            }

            var details = _webAppDetailsProvider.GetWebAppDetails(appKey);
            Log.InfoFormat("Direct link '{0}' names app '{1}': {2}", originalLink, appKey, details == null ? "no web app details" : details.LocationAddress);
            return details;
        }

        /// <summary>
        /// The app key of a launch-app direct link; null for any other link.
        /// </summary>
        private static string GetLaunchAppKey(string link)
        {
            if (!Uri.TryCreate(link, UriKind.Absolute, out var uri)
                || !string.Equals(uri.LocalPath, LaunchAppAction, StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }

            var appKey = HttpUtility.ParseQueryString(uri.Query)[AppKeyParameter];
            return string.IsNullOrEmpty(appKey) ? null : appKey;
        }
    }
}
