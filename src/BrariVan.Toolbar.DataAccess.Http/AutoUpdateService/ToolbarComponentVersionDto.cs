/*
 * Maps one app key to its required active version string and to optional alias-to-version pairs.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.AutoUpdateService
{
  internal sealed class ToolbarComponentVersionDto : IToolbarComponentVersionDto
  {
    [JsonProperty(PropertyName = "active", Required = Required.Always)]
    public string ActiveVersion { get; set; }

    [JsonProperty(PropertyName = "aliases")]
    public IDictionary<string, string> AliasToVersionMap { get; } = new Dictionary<string, string>();
  }
}
