using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common.Messages
{
    /// <summary>
    /// Provides message providers related to App Tagging API
    /// </summary>
    public static class AppTaggingApiMessageProvider
    {
        /// <summary>
        /// Message provider for <see cref="AppTagsOperation"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider<AppTagsOperation> ChangeAppTagsRequest
            = new GenericMessageProvider<AppTagsOperation>("AppTagsOperationRequest");

        /// <summary>
        /// Message provider for <see cref="AppTags"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider<AppTags> AppTagsResponse
            = new GenericMessageProvider<AppTags>("AppTagsOperationResponse");
    }
}
