/*
 * Holds four strings for a popup launch: app key, location address, app name and referrer app key.
 */
namespace BrariVan.Toolbar.WebBrowsers.Chromium.Common
{
    public class PopupLaunchDetails
    {
        /// <summary>
        /// Stores each argument as given, with no checks for null or empty values; setters are
        /// private, so values stay fixed.
        /// </summary>
        public PopupLaunchDetails(
            string appKey, 
            string locationAddress, 
            string appName, 
            string referrerAppKey)
        {
            this.AppKey = appKey;
            this.LocationAddress = locationAddress;
            this.AppName = appName;
            this.ReferrerAppKey = referrerAppKey;
        }

        public string AppKey { get; private set; }

        public string LocationAddress { get; private set; }

        public string AppName { get; private set; }

        public string ReferrerAppKey { get; private set; }
    }
}
