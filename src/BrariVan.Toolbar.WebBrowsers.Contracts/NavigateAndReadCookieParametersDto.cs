using System.Runtime.Serialization;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
    /// <summary>
    /// DataContract serialization is opt-in, so only members marked DataMember are sent. Their
    /// property names are the wire names, so renaming a property breaks existing clients.
    /// </summary>
    [DataContract]
    public class NavigateAndReadCookieParametersDto
    {
        /// <summary>
        /// A missing BrowserId deserializes as 0, because int is not nullable.
        /// </summary>
        [DataMember]
        public int BrowserId { get; set; }

        /// <summary>
        /// Optional; if set GEMS will attempt to navigate to this location before attempting to read cookie.
        /// </summary>
        [DataMember]
        public string StartingUrl { get; set; }

        /// <summary>
        /// Optional; if this is set and control is currently displaying a screen with url that matches this regular expression, this regex will be used and the Start URL will be skipped.
        /// </summary>
        [DataMember]
        public string EndingUrlRegex { get; set; }

        /// <summary>
        /// The cookie name we're looking for. GEMS Will know when to stop browsing when control is displaying a screen with this cookie.
        /// </summary>
        [DataMember]
        public string CookieName { get; set; }

        /// <summary>
        /// If true, will delete cookie immediately after done navigating.
        /// </summary>
        [DataMember]
        public bool DeleteCookieOnCompletion { get; set; }

        /// <summary>
        /// Optional; Folder where the system can store the logged request/responses being done during this action.
        /// </summary>
        [DataMember]
        public string LogFolder { get; set; }
    }
}
