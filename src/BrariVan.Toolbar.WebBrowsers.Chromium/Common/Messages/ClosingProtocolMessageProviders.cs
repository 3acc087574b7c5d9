namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common.Messages
{
    /// <summary>
    /// Provides message providers related to closing protocol.
    /// </summary>
    public static class ClosingProtocolMessageProviders
    {
        /// <summary>
        /// Message provider for <see cref="InvokeOnBeforeCloseResponse"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider<string> InvokeOnBeforeCloseResponse
            = new GenericMessageProvider<string>("InvokeOnBeforeCloseResponse");

        /// <summary>
        /// Message provider for <see cref="PerformClosingActionResponse"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider PerformClosingActionResponse
            = new GenericMessageProvider("PerformClosingActionResponse");

        /// <summary>
        /// Message provider for <see cref="InvokeOnBeforeCloseRequest"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider InvokeOnBeforeCloseRequest
            = new GenericMessageProvider("InvokeOnBeforeCloseRequest");

        /// <summary>
        /// Message provider for <see cref="PerformClosingActionRequest"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider PerformClosingActionRequest
            = new GenericMessageProvider("PerformClosingActionRequest");
    }
}
