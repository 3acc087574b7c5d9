using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common.Messages
{
    /// <summary>
    /// Provides message providers related to Preferences API
    /// </summary>
    public static class PreferencesApiMessageProvider
    {
        /// <summary>
        /// Message provider for <see cref="PreferencesOperation"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider<PreferencesOperation> PreferencesRequest
            = new GenericMessageProvider<PreferencesOperation>("PreferencesOperationRequest");

        /// <summary>
        /// Message provider for <see cref="Preferences"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider<Preferences> PreferencesResponse
            = new GenericMessageProvider<Preferences>("PreferencesOperationResponse");
    }
}
