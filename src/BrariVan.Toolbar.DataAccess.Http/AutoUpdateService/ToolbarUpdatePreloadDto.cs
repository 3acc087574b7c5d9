/*
 * Carries the preload rules: a required UTC deadline, the lowest previous version allowed, and the
 * packages to fetch ahead.
 */
using System;
using System.Linq;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.DataAccess.Http.AutoUpdateService
{
  internal sealed class ToolbarUpdatePreloadDto : IToolbarUpdatePreloadDto
  {
    private ToolbarUpdatePreloadPackageDto[] _toolbarUpdatePreloadPackageDto;

    [JsonProperty("deadlineDateUtc", Required = Required.Always)]
    [JsonConverter(typeof(IsoDateTimeConverter))]
    public DateTime UpdateDeadlineUtc { get; set; }

    [JsonProperty("minAllowedPreviousVersion", Required = Required.Always)]
    [JsonConverter(typeof(VersionConverter))]
    public Version MinAllowedPreviousVersion { get; set; }

    [JsonProperty("packages")]
    public ToolbarUpdatePreloadPackageDto[] PackagesToPreloadInternal
    {
      get => _toolbarUpdatePreloadPackageDto;
      set
      {
        _toolbarUpdatePreloadPackageDto = value;

        // A null array becomes an empty one, so PackagesToPreload is never null, whether the
        // setter runs or the initializer stays.
        PackagesToPreload = _toolbarUpdatePreloadPackageDto?.Cast<IToolbarUpdatePreloadPackageDto>()
                                                           .ToArray()
                            ?? new IToolbarUpdatePreloadPackageDto[0];
      }
    }

    [JsonIgnore]
    public IToolbarUpdatePreloadPackageDto[] PackagesToPreload { get; private set; } =
      new IToolbarUpdatePreloadPackageDto[0];
  }
}
