/*
 * Holds an application's platform restrictions as read from appRestrictions. The three Supported
 * flags read as false when absent. The restriction arrays stay null when absent, even in the empty
 * fallback that AppGeneralDto returns, so readers must check them for null.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    public class AppRestrictionsDto : IAppRestrictionsDto
    {
        [JsonProperty("desktopSupported")]
        public bool DesktopSupported { get; set; }
        
        [JsonProperty("browserSupported")]
        public bool BrowserSupported { get; set; }
        
        [JsonProperty("mobileSupported")]
        public bool MobileSupported { get; set; }
        
        [JsonProperty("restrictedToClients")]
        public string[] RestrictedToClients { get; set; }
        
        [JsonProperty("restrictedToDesktopSystems")]
        public string[] RestrictedToDesktopSystems { get; set; }
        
        [JsonProperty("restrictedToMobileSystems")]
        public string[] RestrictedToMobileSystems { get; set; }

        [JsonProperty("restrictedToMobileScreens")]
        public string[] RestrictedToMobileScreens { get; set; }
    }
}
