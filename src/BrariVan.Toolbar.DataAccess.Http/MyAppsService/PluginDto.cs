/*
 * Plugin reference from JSON that holds only the application key, read from "applicationKey".
 */
using System.Diagnostics.CodeAnalysis;

using BrariVan.Toolbar.DataAccess.MyAppsService;

using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
    internal class PluginDto : IPluginDto
    {
        [JsonProperty(PropertyName = "applicationKey")]
        public string AppKey { get; set; }
    }
}
