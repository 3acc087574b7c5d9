namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common.Messages
{
    /// <summary>
    /// Provides message providers related to complementary protocol
    /// </summary>
    public static class ComplementaryProtocolMessageProvider
    {
        /// <summary>
        /// Message provider for <see cref="PerformHardReloadActionRequest"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider PerformHardReloadActionRequest
            = new GenericMessageProvider("PerformHardReloadActionRequest");
    }
}
