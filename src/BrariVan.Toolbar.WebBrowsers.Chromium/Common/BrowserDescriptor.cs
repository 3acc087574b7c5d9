namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    using BrariVan.Toolbar.WebBrowsers.Common;

    /// <summary>
    /// This class is responsible for storing properties for launching the web browser control.
    /// </summary>
    public sealed class BrowserDescriptor : BrowserLaunchRequest
    {
        /// <summary>
        /// Initializes <see cref="BrowserDescriptor"/>
        /// </summary>
        /// <param name="id">Browser id.</param>
        /// <param name="initialUrl">Initial web url.</param>
        /// <param name="initialLogFolder">Initial log path.</param>
        /// <param name="webBrowserSynapseSettings">Web browser synapse settings (metadata folder and pipe name).</param>
        /// <param name="locationAddress">Location (url, file) to load.</param>
        /// <param name="analyticWebTrackerSource">Web tracker source that should be injected into HTML document.</param>
        /// <param name="browserType">Optional browser type parameter (normal, popup).</param>
        /// <param name="parentId">Parent browser identifier (it is null for a parent or standalone browser).</param>
        /// <param name="spellCheckEnabled">Make effect on spell checking for web browser.</param>
        public BrowserDescriptor(
            int id,
            string initialUrl,
            string initialLogFolder,
            WebBrowserSynapseSettings webBrowserSynapseSettings,
            string locationAddress,
            string analyticWebTrackerSource,
            BrowserType browserType = BrowserType.Ordinary,
            int? parentId = null,
            bool spellCheckEnabled = false)
            : base(id, initialUrl, initialLogFolder, browserType)
        {
            // Id, initial URL, log folder and browser type are held by BrowserLaunchRequest. This
            // class adds the Chromium-specific launch options.
            ParentId = parentId;
            WebBrowserSynapseSettings = webBrowserSynapseSettings;
            LocationAddress = locationAddress;
            AnalyticWebTrackerSource = analyticWebTrackerSource;
            SpellCheckEnabled = spellCheckEnabled;
        }
        
        /// <summary>
        /// Null for a parent or standalone browser. Otherwise it holds the id of the parent
        /// browser.
        /// </summary>
        public int? ParentId { get; }

        /// <summary>
        /// Extends the base text. A null ParentId prints as an empty value, e.g. "ParentId: ".
        /// </summary>
        public override string ToString()
        {
            return base.ToString() +
                $", {nameof(ParentId)}: {ParentId}" +
                $", {nameof(AnalyticWebTrackerSource)}: {AnalyticWebTrackerSource}";
        }

        public WebBrowserSynapseSettings WebBrowserSynapseSettings { get; }

        public string LocationAddress { get; }
        
        public bool SpellCheckEnabled { get; }

        public string AnalyticWebTrackerSource { get; }
    }
}
