/*
 * Holds an Electron app's version alias as read from its electronVersionAlias JSON key.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    internal sealed class AppElectronDto : IAppElectronDto
    {
        [JsonProperty("electronVersionAlias")]
        public string ElectronVersionAlias { get; set; }
    }
}
