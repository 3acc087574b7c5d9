/*
 * Carries the settings for launching one hosted browser application: log folder, instance id, URL,
 * app key and name, optional zoom, environment variables, an analytics flag and optional popup
 * details. The constructor sets every value except OrigUrl, which callers assign afterwards, and
 * ToString renders most of them for logging.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    public sealed class BrowserApplicationDescriptor
    {
        public BrowserApplicationDescriptor(
            string logFolder, 
            string appInstanceId, 
            string url,
            string appKey,
            string appName, 
            IDictionary<string, string> environmentVariables,
            int? zoomScale,
            bool analyticInjection = false,
            PopupLaunchDetails detailsForPopupDto = null)
        {
            LogFolder = logFolder;
            AppInstanceId = appInstanceId;
            Url = url;
            AppName = appName;
            ZoomScale = zoomScale;
            // The caller's dictionary is copied, so later changes to it do not reach this
            // descriptor. A null argument makes the Dictionary constructor throw
            // ArgumentNullException.
            EnvironmentVariables = new Dictionary<string, string>(environmentVariables);
            AnalyticInjection = analyticInjection;
            DetailsForPopupDto = detailsForPopupDto;
            AppKey = appKey;
        }

        public string AppKey { get; }
        public string LogFolder { get; }
        public string AppInstanceId { get; }
        public string Url { get; }
        /// <summary>
        /// This is the only mutable property, and the constructor does not set it, so it stays null
        /// until a caller assigns it.
        /// </summary>
        public string OrigUrl { get; set; }
        public string AppName { get; }
        public int? ZoomScale { get; }
        public IDictionary<string, string> EnvironmentVariables { get; }
        public bool AnalyticInjection { get; }
        public PopupLaunchDetails DetailsForPopupDto { get; }

        public override string ToString()
        {
            // Eight name/value pairs are printed, and OrigUrl and DetailsForPopupDto are left out.
            // EnvironmentVariables appears through Dictionary.ToString, which yields the type name
            // rather than the entries.
            return string.Format("{0}: {1}, {2}: {3}, {4}: {5}, {6}: {7}, {8}: {9}, {10}: {11}, {12}: {13}, {14}: {15}",
                                  nameof(AppKey), AppKey,
                                  nameof(AppName), AppName,
                                  nameof(AppInstanceId), AppInstanceId, nameof(Url), Url,
                                  nameof(ZoomScale), ZoomScale,
                                  nameof(EnvironmentVariables), EnvironmentVariables,
                                  nameof(LogFolder), LogFolder,
                                  nameof(AnalyticInjection), AnalyticInjection);
        }
    }
}
