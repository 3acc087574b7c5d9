/*
 * Translates each area's layout state between the remote window content layout JSON and the inner
 * layout string stored for that area. ExtractWindowLayout walks the tabs of a collected window
 * and, per area, unwraps the collected layout, reuses the last known inner layout, or records
 * null. ConvertToRemoteLayout goes the other way for one area. Both directions choose the format
 * from the area's app key and the app found in the apps cache: web apps nest the inner layout as a
 * string deep under payloadState, .NET apps use the parsed JSON as payloadState, and apps missing
 * from the cache keep the string as is. An error in one area is logged and yields null for that
 * area only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using static GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI.WindowDtoExtensions;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    public sealed class InnerLayoutExtractor : IInnerLayoutExtractor
    {
        private static readonly ILog Log = LogManager.GetLogger<InnerLayoutExtractor>();

        private readonly IAppsCache _appsCache;

        public InnerLayoutExtractor(IAppsCache appsCache)
        {
            _appsCache = appsCache;
        }

        /// <summary>
        /// The result holds one entry per tab, keyed by area id string; Add rejects a repeated key,
        /// so tab area ids must be distinct.
        /// </summary>
        public IDictionary<string, string> ExtractWindowLayout(WindowLayoutData collectedWindowLayout, WindowLayoutItem lastKnownWindowState)
        {
            var windowId = collectedWindowLayout.WindowDto.WindowId.ToString();

            var areaIds = collectedWindowLayout.WindowDto.GetTabs().Select(t => t.AreaId).ToArray();

            var areaLayouts = collectedWindowLayout.AreaLayouts.ToArray();

            var result = new Dictionary<string, string>();
            foreach (var areaId in areaIds)
            {
                var areaIdStr = areaId.ToString();
                // If several collected layouts share an area id, the first one is used.
                var remoteLayout = areaLayouts.FirstOrDefault(a => a.AreaId == areaId);

                string innerLayout;
                if (remoteLayout != null)
                {
                    // A collected layout takes precedence over the last known value even when
                    // extraction gives null, for example when the area has no app key mapped.
                    innerLayout = ExtractInnerLayout(areaIdStr, remoteLayout.RemoteWindowContentLayout, lastKnownWindowState.AreaToAppKeyMapping);
                }
                else if (lastKnownWindowState.AreaToInnerLayoutMapping.ContainsKey(areaIdStr))
                {
                    Log.Warn($"Failed to collect inner layout for area '{areaIdStr}' in '{windowId}'. Use previous inner layout value without change");
                    innerLayout = lastKnownWindowState.AreaToInnerLayoutMapping[areaIdStr];
                }
                else
                {
                    Log.Warn($"Failed to collect inner layout for area '{areaIdStr}' in '{windowId}' with no fallback value");
                    // The area is still added with a null value, so every tab appears in the
                    // result.
                    innerLayout = null;
                }

                result.Add(areaIdStr, innerLayout);
            }

            return result;
        }

        /// <summary>
        /// Inverse of ExtractInnerLayout: null when the area has no mapped app key or when
        /// conversion throws, for example on invalid JSON for a .NET app.
        /// </summary>
        public string ConvertToRemoteLayout(string areaId, string innerLayout, IDictionary<string, string> areaToAppKeyMapping)
        {
            try
            {
                if (areaToAppKeyMapping.TryGetValue(areaId, out var appKey))
                {
                    var app = _appsCache.GetAppOrNull(appKey);

                    if (app == null)
                    {
                        return ConvertToPlaceHolderLayout(innerLayout);
                    }

                    return app.IsWebApp ? ConvertToWebAppLayout(innerLayout) : ConvertToDotNetAppLayout(innerLayout);
                }

                return null;
            }
            catch (Exception e)
            {
                Log.Error($"Failed to convert inner layout to remote layout for {areaId}", e);
                return null;
            }
        }

        private static string ConvertToWebAppLayout(string innerLayout)
        {
            if (string.IsNullOrWhiteSpace(innerLayout))
            {
                return null;
            }

            // For a web app, inner "abc" becomes
            // {"payloadState":{"data":{"value":{"contentState":{"data":{"value":{"contentState":"abc"}}}}}}},
            // with the inner layout embedded as a JSON string, not parsed; ExtractInnerWebLayout
            // reads back along the same path.
            var remoteLayout = new
            {
                payloadState = new
                {
                    data = new
                    {
                        value = new
                        {
                            contentState = new
                            {
                                data = new { value = new { contentState = innerLayout } }
                            }
                        }
                    }
                }
            };

            return JsonConvert.SerializeObject(remoteLayout);
        }

        private static string ConvertToDotNetAppLayout(string innerLayout)
        {
            if (string.IsNullOrWhiteSpace(innerLayout))
            {
                return null;
            }

            // The inner layout must be valid JSON; it is parsed so it is embedded as an object.
            // For example {"x":1} becomes {"payloadState":{"x":1}}. Invalid JSON throws, and
            // ConvertToRemoteLayout turns that into null.
            var payloadState = JsonConvert.DeserializeObject(innerLayout);

            var remoteLayout = new { payloadState };
            return JsonConvert.SerializeObject(remoteLayout);
        }

        private static string ConvertToPlaceHolderLayout(string innerLayout)
        {
            if (string.IsNullOrWhiteSpace(innerLayout))
            {
                return null;
            }

            // Placeholder layouts are stored raw in both directions, so only empty or whitespace
            // input changes, becoming null.
            return innerLayout;
        }

        private string ExtractInnerLayout(string areaId, string remoteLayout, IDictionary<string, string> areaToAppKeyMapping)
        {
            try
            {
                if (areaToAppKeyMapping.TryGetValue(areaId, out var appKey))
                {
                    var app = _appsCache.GetAppOrNull(appKey);

                    if (app == null)
                    {
                        return ExtractPlaceHolderLayout(remoteLayout);
                    }

                    // Same dispatch as ConvertToRemoteLayout, so a layout converted there extracts
                    // back to the same inner form.
                    return app.IsWebApp ? ExtractInnerWebLayout(remoteLayout) : ExtractInnerDotNetLayout(remoteLayout, areaId);
                }

                return null;
            }
            catch (Exception e)
            {
                Log.Error($"Failed to get layout for {areaId}", e);
                return null;
            }
        }

        private static string ExtractInnerWebLayout(string ambassadorComponentLayout)
        {
            if (string.IsNullOrWhiteSpace(ambassadorComponentLayout))
            {
                return null;
            }

            // A missing property yields a null token, and indexing it throws; a step that is not
            // an object throws too. ExtractInnerLayout catches either case and returns null.
            var data = JObject.Parse(ambassadorComponentLayout)
                ["payloadState"]
                ["data"]
                ["value"]
                ["contentState"]
                ["data"]
                ["value"]
                ["contentState"];

            return (string)data;
        }

        private static string ExtractInnerDotNetLayout(string ambassadorComponentLayout, string areaId)
        {
            if (string.IsNullOrWhiteSpace(ambassadorComponentLayout))
            {
                return null;
            }

            // The payloadState token is reserialized, so {"payloadState":{"x":1}} yields {"x":1},
            // the form ConvertToDotNetAppLayout expects.
            var data = JObject.Parse(ambassadorComponentLayout)["payloadState"];
            if (data == null)
            {
                Log.Warn($"Failed to get layout for {areaId}: 'payloadState' is not defined in layout (it may indicate an issue on the application side)");
                return null;
            }

            return JsonConvert.SerializeObject(data);
        }

        private static string ExtractPlaceHolderLayout(string placeHolderLayout)
        {
            if (string.IsNullOrWhiteSpace(placeHolderLayout))
            {
                return null;
            }

            return placeHolderLayout;
        }
    }
}
