/*
 * Represents a downloaded component manifest. Its setters derive the interface-facing values while
 * Json.NET fills them: a parsed Version, a copied app-key map and the preload data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.AutoUpdateService
{
  internal sealed class ToolbarComponentManifestDto : IToolbarComponentManifestDto
  {
    private Dictionary<string, ToolbarComponentVersionDto> _appKeyToVersionMap;

    private string _versionString;

    [JsonIgnore]
    public Version Version { get; set; }

    /// <summary>
    /// Required.Always makes deserialization fail when "version" is missing.
    /// </summary>
    [JsonProperty(PropertyName = "version", Required = Required.Always)]
    public string VersionString
    {
      get => _versionString;
      set
      {
        _versionString = value;
        // The string is normalized and then parsed on each set, so an unparsable value throws
        // during deserialization.
        Version = Version.Parse(VersionHelper.NormalizeVersion(_versionString));
      }
    }

    [JsonIgnore]
    public IToolbarUpdatePreloadDto UpdatePreloadInfo => UpdatePreloadInfoInternal;

    [JsonProperty(PropertyName = "packageVersions")]
    internal Dictionary<string, ToolbarComponentVersionDto> AppKeyToVersionMapInternal
    {
      get => _appKeyToVersionMap;
      set
      {
        // A null "packageVersions" becomes an empty map. If the key is absent, this setter never
        // runs: this property stays null and AppKeyToVersionMap keeps its empty initializer.
        _appKeyToVersionMap = value
                              ?? new Dictionary<string, ToolbarComponentVersionDto>();

        // The public map is a separate copy. Later changes to the internal dictionary do not show
        // in it.
        AppKeyToVersionMap = _appKeyToVersionMap.ToDictionary(x => x.Key,
                                                              x => (IToolbarComponentVersionDto) x.Value);
      }
    }

    [JsonIgnore]
    public IDictionary<string, IToolbarComponentVersionDto> AppKeyToVersionMap { get; private set; } =
      new Dictionary<string, IToolbarComponentVersionDto>();

    [JsonProperty(PropertyName = "preload")]
    internal ToolbarUpdatePreloadDto UpdatePreloadInfoInternal { get; set; } = new ToolbarUpdatePreloadDto();
  }
}
