/*
 * Names one package to preload by app key, with an optional version.
 */
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.AutoUpdateService
{
  internal sealed class ToolbarUpdatePreloadPackageDto : IToolbarUpdatePreloadPackageDto
  {
    [JsonProperty("key")]
    public string AppKey { get; set; }

    /// <summary>
    /// A JSON null is skipped, so Version keeps its current value.
    /// </summary>
    [JsonProperty("version", NullValueHandling = NullValueHandling.Ignore)]
    public string Version { get; set; }
  }
}
