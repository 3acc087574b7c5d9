namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// This class is responsible for storing properties for launching internal applications in a web browser control.
    /// </summary>
    public sealed class BrowserApplicationDescriptor
    {
        /// <summary>
        /// environmentVariables must not be null, because the Dictionary copy constructor throws
        /// ArgumentNullException on null.
        /// </summary>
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
            // This is a copy, so later changes to the caller's dictionary do not reach the
            // descriptor. The copy uses the default ordinal comparer, so a case-insensitive source
            // becomes case-sensitive here.
            EnvironmentVariables = new Dictionary<string, string>(environmentVariables);
            AnalyticInjection = analyticInjection;
            DetailsForPopupDto = detailsForPopupDto;
            AppKey = appKey;
        }

        /// <summary>
        /// Returns custom web addin application key provided by the host in order to identify it in Container process.
        /// </summary>
        public string AppKey { get; }

        /// <summary>
        /// Returns a folder in which application logs are stored.
        /// </summary>
        public string LogFolder { get; }

        /// <summary>
        /// Returns application instance identifier provided by the host in order to identify application and access it’s configuration file.
        /// </summary>
        public string AppInstanceId { get; }

        /// <summary>
        /// Returns URL to a HTML page that should be displayed.
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// Returns the application name.
        /// </summary>
        public string AppName { get; }

        /// <summary>
        /// Returns zoom level.
        /// </summary>
        public int? ZoomScale { get; }

        /// <summary>
        /// Environmental variables that should be passed to the JavaScript synapse executable.
        /// </summary>
        public IDictionary<string, string> EnvironmentVariables { get; }

        /// <summary>
        /// Returns the value indicating whether analytic is injected or not.
        /// </summary>
        public bool AnalyticInjection { get; }

        /// <summary>
        /// Returns the details for popup
        /// </summary>
        public PopupLaunchDetails DetailsForPopupDto { get; }

        public override string ToString()
        {
            return $"{nameof(AppKey)}: {AppKey}, " +
                     $"{nameof(AppName)}: {AppName}, " +
                     $"{nameof(AppInstanceId)}: {AppInstanceId}, " +
                     $"{nameof(Url)}: {Url}, " +
                     $"{nameof(ZoomScale)}: {ZoomScale}, " +
                     $"{nameof(EnvironmentVariables)}: {EnvironmentVariables}, " +
                     $"{nameof(LogFolder)}: {LogFolder}, " +
                     $"{nameof(AnalyticInjection)}: {AnalyticInjection}";
        }
    }
}
