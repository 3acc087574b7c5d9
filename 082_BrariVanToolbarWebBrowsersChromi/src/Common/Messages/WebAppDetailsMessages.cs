using BrariVan.Toolbar.WebBrowsers.Contracts;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common.Messages
{
    /// <summary>
    /// Provides message providers related to web app details
    /// </summary>
    public static class WebAppDetailsMessageProviders
    {
        /// <summary>
        /// Message provider for <see cref="GetWebAppDetailsRequest"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider<GetWebAppDetailsRequest> GetWebAppDetailsRequest
            = new GenericMessageProvider<GetWebAppDetailsRequest>("GetWebAppDetailsRequest");

        /// <summary>
        /// Message provider. <see cref="GetWebAppDetailsResponse"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider<GetWebAppDetailsResponse> GetWebAppDetailsResponse
            = new GenericMessageProvider<GetWebAppDetailsResponse>("GetWebAppDetailsRequest");
    }

    /// <summary>
    /// JSON keys keep the PascalCase spelling set by JsonProperty.
    /// </summary>
    public class GetWebAppDetailsRequest
    {
        /// <summary>
        /// The key must match the one the page sends.
        /// </summary>
        [JsonProperty("AppKey")]
        public string AppKey { get; set; }

        [JsonProperty("AppConfig")]
        public string AppConfig { get; set; }


    }

    /// <summary>
    /// Shares the message name "GetWebAppDetailsRequest" with the request provider, so each
    /// provider's TryParseMessage accepts the other's messages, and a request parsed as a response,
    /// or the reverse, is matched only by name.
    /// </summary>
    public class GetWebAppDetailsResponse
    {
        /// <summary>
        /// WebAppDetails in JSON format
        /// </summary>
        [JsonProperty("WebAppDetails")]
        public WebAppDetailsForPopupDto WebAppDetails { get; set; }
    }
}
