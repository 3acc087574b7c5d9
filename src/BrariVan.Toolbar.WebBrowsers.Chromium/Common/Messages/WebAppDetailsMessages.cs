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
            = new GenericMessageProvider<GetWebAppDetailsResponse>("GetWebAppDetailsResponse");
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
    /// Uses the message name "GetWebAppDetailsResponse", distinct from the request provider's name,
    /// so each provider's TryParseMessage accepts only its own messages.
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
