namespace BrariVan.Toolbar.WebBrowsers.Chromium.Renderer
{
    using BrariVan.Toolbar.WebBrowsers.Chromium.Common;

    /// <summary>
    /// The class represents application custom web addin configuration.
    /// </summary>
    public class ApplicationConfiguration
    {
        /// <summary>
        /// Initializes <see cref="ApplicationConfiguration"/> instance.
        /// </summary>
        /// <param name="appKey">The application key.</param>
        /// <param name="analyticTrackerSettings">Analytic tracker settings that need to be injected.</param>
        /// <param name="jsApiAnalyticsEnabled">Indicates whether JS API analytics is enabled or not.</param>
        public ApplicationConfiguration(
            string appKey, AnalyticTrackerSettings analyticTrackerSettings, bool jsApiAnalyticsEnabled)
        {
            AppKey = appKey;
            AnalyticTrackerSettings = analyticTrackerSettings;
            JsApiAnalyticsEnabled = jsApiAnalyticsEnabled;
        }

        /// <summary>
        /// Returns the application key.
        /// </summary>
        public string AppKey { get; }

        /// <summary>
        /// Returns analytic tracker settings that need to be injected.
        /// </summary>
        public AnalyticTrackerSettings AnalyticTrackerSettings { get; }
        
        /// <summary>
        /// Parse the message to parameters for application custom web addin configuration.
        /// </summary>
        /// <param name="appConfigurationResponseMessage">
        /// The message that was sent from a Browser process (Host process).
        /// </param>
        /// <returns>
        /// The parameters for application custom web addin configuration
        /// if the message is successfully parsed, null otherwise. 
        /// </returns>
        public static ApplicationConfiguration Parse(AppConfigurationResponseMessage appConfigurationResponseMessage)
        {
            // A null message yields null rather than an empty configuration, so callers must
            // handle a missing configuration.
            if ( appConfigurationResponseMessage == null )
                return null;

            // Tracker settings exist only when injection is requested and a path was sent.
            // Injection set with a null path gives null, and so does a path with injection off.
            var tracker = appConfigurationResponseMessage.TrackerInjection && 
                          appConfigurationResponseMessage.TrackerPath != null
                     ? new AnalyticTrackerSettings(appConfigurationResponseMessage.TrackerPath)
                     : null;
            
            // The application instance id in the message is not carried over here.
            // SynapseJsOptionsFactory reads it separately.
            return new ApplicationConfiguration(
                appKey: appConfigurationResponseMessage.AppKey,
                analyticTrackerSettings: tracker,
                jsApiAnalyticsEnabled: appConfigurationResponseMessage.JsApiAnalyticsEnabled);
        }

        /// <summary>
        /// Indicates whether JS API analytics is enabled or not.
        /// </summary>
        public bool JsApiAnalyticsEnabled { get; }
    }
}
