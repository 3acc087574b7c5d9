/*
 * Holds the app key, location address, app name and referrer app key for a popup launch. The
 * constructor sets all four values, and their setters are private.
 */
namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    public class PopupLaunchDetails
    {
        public PopupLaunchDetails(string appKey, string locationAddress, string appName, string referrerAppKey)
        {
            AppKey = appKey;
            LocationAddress = locationAddress;
            AppName = appName;
            ReferrerAppKey = referrerAppKey;
        }

        public string AppKey { get; private set; }
        public string LocationAddress { get; private set; }
        public string AppName { get; private set; }
        public string ReferrerAppKey { get; private set; }
    }
}
