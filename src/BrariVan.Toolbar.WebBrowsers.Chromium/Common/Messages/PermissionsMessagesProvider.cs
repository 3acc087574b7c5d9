using System;

using BrariVan.Toolbar.WebBrowsers.Contracts;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common.Messages
{
    /// <summary>
    /// Provides message providers related to Permissions API
    /// </summary>
    public static class PermissionsApiMessageProvider
    {
        /// <summary>
        /// Message provider for <see cref="Messages.GetPermissionsRequest"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider<GetPermissionsRequest> GetPermissionsRequest
            = new GenericMessageProvider<GetPermissionsRequest>("GetPermissionsRequest");

        /// <summary>
        /// Message provider for <see cref="Messages.GetPermissionsResponse"/> messages.
        /// </summary>
        public static readonly GenericMessageProvider<GetPermissionsResponse> GetPermissionsResponse
            = new GenericMessageProvider<GetPermissionsResponse>("GetPermissionsResponse");
    }

    /// <summary>
    /// Provides request for GetPermissions which may be sent from JS.
    /// </summary>
    /// <remarks>
    /// IMPORTANT: Class is used by Chrome to serialize the message passed from JS.
    /// Do not change name or type of properties.
    /// </remarks>
    public class GetPermissionsRequest
    {
        /// <summary>
        /// String value of the domain in the current tab's URL, empty if there is no foreground tab.
        /// </summary>
        [JsonProperty("domain")]
        public string Domain { get; set; }
    }

    /// <summary>
    /// Provides response for GetPermissions which may be sent into JS.
    /// </summary>
    /// <remarks>
    /// IMPORTANT: Class is used by Chrome to serialize the message passed from JS.
    /// Do not change name or type of properties.
    /// </remarks>
    public class GetPermissionsResponse
    {
        /// <summary>
        /// An array of available permissions requested by the app.  The available permissions are:
        /// <list type="bullet">
        /// <item>'FORCE_CLOSE' indicating permission to call App.forceClose();</item>
        /// <item>'TOOLTIP' indicating permission to set the tooltip for the app launcher button;</item>
        /// <item>'APP_TITLE' indicating permission to change the title of app button;</item>
        /// <item>'BADGE' indicating permission to set or clear the counter badge value;</item>
        /// </list>
        /// </summary>
        [JsonProperty("permissions")]
        public string[] Permissions { get; set; }
    }
}
