namespace BrariVan.Toolbar.WebBrowsers.Chromium.Renderer
{
    /// <summary>
    /// The class specifies analytic tracker settings injected into the custom web addin of a web browser.
    /// </summary>
    public class AnalyticTrackerSettings
    {
        /// <summary>
        /// Initializes <see cref="AnalyticTrackerSettings"/> with specified <see cref="WebTrackerPath"/>
        /// </summary>
        public AnalyticTrackerSettings(string webTrackerPath)
        {
            // When built by ApplicationConfiguration.Parse, the path is never null. Other callers
            // may pass any value.
            WebTrackerPath = webTrackerPath;
        }

        /// <summary>
        /// Returns the path to the web tracker file.
        /// </summary>
        public string WebTrackerPath { get; }
    }
}
