/*
 * Builds the interop apps configuration as indented JSON. Each interop-enabled app in the cache
 * yields one entry per interop id, and every entry points at the same launcher id with the app key
 * as its launcher parameter.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.Plexus {
    [ManualRegistration]
    internal sealed class InteropAppsConfigGenerator : IInteropAppsConfigGenerator {
        const string LanriTiaLauncherId = "brarivan.ToolbarLauncher";

        readonly IAppsCache _appsCache;

        public InteropAppsConfigGenerator(IAppsCache appsCache) {
            _appsCache = appsCache;
        }

        public string GenerateAppsConfig() {
            // This is the root object, serialized as {"apps": [...]}; when no app is enabled, the
            // list stays empty and serializes as an empty array.
            var converter = new InteropAppsConfigDto();
            foreach (var app in _appsCache.AllApps) {
                if (app.InteropDetails.PlexusInteropEnabled) {
                    // An app with two interop ids, for example, produces two entries that share
                    // its display name and app key.
                    foreach (var interopId in app.InteropDetails.PlexusIds) {
                        var dto = new InteropAppConfigDto {
                            Id = interopId,
                            DisplayName =  app.DisplayName,
                            LauncherId = LanriTiaLauncherId,
                            LauncherParams = new LauncherParamsDto {
                                AppKey = app.AppKey
                            }
                        };
                        converter.Apps.Add(dto);
                    }
                }
            }
            return JsonConvert.SerializeObject(converter,  Formatting.Indented);
        }

        /// <summary>
        /// JSON keys come from the JsonProperty attributes, so renaming the C# properties leaves
        /// the output keys unchanged.
        /// </summary>
        sealed class InteropAppsConfigDto {
            [JsonProperty("apps")]
            public List<InteropAppConfigDto> Apps { get; } = new List<InteropAppConfigDto>();
        }

        sealed class InteropAppConfigDto {
            [JsonProperty("id")]
            public string Id { get; set; }
            [JsonProperty("displayName")]
            public string DisplayName { get; set; }
            [JsonProperty("launcherId")]
            public string LauncherId { get; set; }
            [JsonProperty("launcherParams")]
            public LauncherParamsDto LauncherParams { get; set; }
        }

        sealed class LauncherParamsDto {
            [JsonProperty("appKey")]
            public string AppKey { get; set; }
        }
    }
}
