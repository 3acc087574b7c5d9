using BrariVan.Toolbar.WebBrowsers.Contracts;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common.Messages
{
    /// <summary>
    /// Provides message providers related to running web apps
    /// </summary>
    public static class RunningWebAppsMessageProvider
    {
        /// <summary>
        /// Message provider for <see cref="LaunchAppDetailsRequest"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider LaunchAppDetailsRequest
            = new GenericMessageProvider("LaunchAppDetailsRequest");

        /// <summary>
        /// Message provider. <see cref="LaunchAppDetailsReferrerAppResponse"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider<GetLaunchDetailsResponse> LaunchAppDetailsReferrerAppResponse 
            = new GenericMessageProvider<GetLaunchDetailsResponse>("LaunchAppDetailsResponse");

        /// <summary>
        /// Message provider for <see cref="GetBadgeRequest"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider GetBadgeRequest
            = new GenericMessageProvider("GetBadgeRequest");

        /// <summary>
        /// Message provider. <see cref="GetBadgeResponse"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider<GetBadgeResponse> GetBadgeResponse
            = new GenericMessageProvider<GetBadgeResponse>("GetBadgeResponse");
    }

    /// <summary>
    /// Provides response for GetBadge which may be sent into JS.
    /// </summary>
    /// <remarks>
    /// IMPORTANT: Class is used by Chrome to serialize the message passed from JS.
    /// Do not change name or type of properties.
    /// </remarks>
    public class GetBadgeResponse
    {
        /// <summary>
        /// Badge of the web-application.
        /// </summary>
        [JsonProperty("badge")]
        public BrowserBadgeDto Badge { get; set; }
    }

    /// <summary>
    /// Property names are fixed by JsonProperty; renaming one breaks the JSON exchanged with the
    /// page.
    /// </summary>
    public class GetLaunchDetailsResponse
    {
        /// <summary>
        /// The JSON key is "launchDetails", in camelCase.
        /// </summary>
        [JsonProperty("launchDetails")]
        public LaunchDetailsDto LaunchDetails { get; set; }
    }
}
