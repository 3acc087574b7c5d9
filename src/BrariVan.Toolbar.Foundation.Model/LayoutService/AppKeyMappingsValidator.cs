/*
 * Checks layout JSON stored under a "PerWindow" key and reports every tabs area whose id has no
 * entry in the matching area-to-app-key mapping. ValidateInternal uses the depth of the
 * slash-separated key to decide which part of the layout tree the JSON holds. It then walks down
 * through layouts, windows and Running/Saved items to ValidateMappings. When the key names only
 * the mapping or only the window DTO, the other half is read back from the layout manager under
 * the sibling key. Validate joins the messages into one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout.LayoutWindows;
using BrariVan.Toolbar.Foundation.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.LayoutService
{
    public class AppKeyMappingsValidator : IAppKeyMappingsValidator
    {
        /// <summary>
        /// Resolved on first use, so the layout manager, which itself takes this validator, can be
        /// built before it is needed here.
        /// </summary>
        private readonly Lazy<ILayoutManager> _layoutManager;

        public AppKeyMappingsValidator(Lazy<ILayoutManager> layoutManager)
        {
            _layoutManager = layoutManager;
        }

        public string Validate(string key, string json)
        {
            // Seeding with null makes the result null when there are no messages. Otherwise the
            // result starts with a line break: messages "a" and "b" give NewLine+"a"+NewLine+"b".
            return ValidateInternal(key, json).Aggregate(default(string), (joined, message) => joined + Environment.NewLine + message);
        }

        public IEnumerable<string> ValidateInternal(string key, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return Enumerable.Empty<string>();
            }

            // Key depth selects the JSON shape. For example, "PerWindow/L/Windows/W/Saved/Dto"
            // splits into six parts and goes to the Dto branch; from three parts on, keys[2] must
            // be "Windows".
            var keys = key.Split('/');

            // only handle keys for which the key starts with PerWindow
            if (keys[0] != "PerWindow")
            {
                return Enumerable.Empty<string>();
            }

            if (keys.Length == 1)
            {
                //layout
                var jObject = JObject.Parse(json);
                var errors = Enumerable.Empty<string>();
                // At depth one the JSON is an object of layouts; each property value is checked as
                // a layout, and Union drops repeated messages.
                foreach (var keyValue in jObject)
                {
                    var layoutErrors = ValidateLayout(keyValue.Value.ToString());
                    errors = errors.Union(layoutErrors);
                }

                return errors;
            }

            if (keys.Length == 2)
            {
                // layout
                return ValidateLayout(json);
            }

            if (keys.Length == 3 && keys[2] == "Windows")
            {
                //windows
                return ValidateWindows(json);
            }

            if (keys.Length == 4 && keys[2] == "Windows")
            {
                //window
                return ValidateWindow(json);
            }

            if (keys.Length == 5 && keys[2] == "Windows")
            {
                //running or saved
                if (keys[4] == "Saved" || keys[4] == "Running")
                {
                    // keys[4] was checked above, so Enum.Parse receives only "Saved" or "Running".
                    var item = JsonConvert.DeserializeObject<WindowLayoutItem>(json);
                    var type = (LayoutWindowType)Enum.Parse(typeof(LayoutWindowType), keys[4]);
                    return ValidateWindowLayoutItem(item, type);
                }
            }

            if (keys.Length == 6 && keys[2] == "Windows")
            {
                //areaToAppKeyMapping or dto
                if (keys[4] == "Saved" || keys[4] == "Running")
                {
                    // areaToAppKeyMapping
                    if (keys[5] == "AreaToAppKeyMapping")
                    {
                        var type = (LayoutWindowType)Enum.Parse(typeof(LayoutWindowType), keys[4]);
                        var mappings = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                        // Only the mapping arrives here, so the window DTO is read from the store
                        // under the same key with "AreaToAppKeyMapping" replaced by "Dto".
                        var dto = GetWindowDto(key.Replace("AreaToAppKeyMapping", "Dto"));
                        return ValidateMappings(mappings, dto, type);
                    }
                }
            }

            if (keys.Length == 6 && keys[2] == "Windows")
            {
                //areaToAppKeyMapping or dto
                if (keys[4] == "Saved" || keys[4] == "Running")
                {
                    // dto
                    if (keys[5] == "Dto")
                    {
                        var type = (LayoutWindowType)Enum.Parse(typeof(LayoutWindowType), keys[4]);
                        // This mirrors the mapping branch: the stored mapping is fetched from the
                        // sibling key and checked against the incoming DTO.
                        var mappings = GetMappings(key.Replace("Dto", "AreaToAppKeyMapping"));
                        var dto = JsonConvert.DeserializeObject<WindowDto>(json);
                        return ValidateMappings(mappings, dto, type);
                    }
                }
            }

            // Other PerWindow keys, such as depth five with a segment other than Saved or Running,
            // pass without messages.
            return Enumerable.Empty<string>();
        }

        private IEnumerable<string> ValidateLayout(string json)
        {
            // A layout without a "Windows" property has nothing to check.
            var s = JObject.Parse(json)["Windows"];
            if (s == null)
            {
                return Enumerable.Empty<string>();
            }

            return ValidateWindows(s.ToString());
        }

        private IEnumerable<string> ValidateWindows(string json)
        {
            var errors = Enumerable.Empty<string>();
            var windows = JsonConvert.DeserializeObject<IDictionary<string, StorableWindow>>(json);
            foreach (var window in windows)
            {
                var runningErrors = ValidateWindowLayoutItem(window.Value.Running, LayoutWindowType.Running);
                var savedErrors = ValidateWindowLayoutItem(window.Value.Saved, LayoutWindowType.Saved);
                errors = errors.Union(runningErrors)
                    .Union(savedErrors);
            }

            return errors;
        }

        private IEnumerable<string> ValidateWindow(string json)
        {
            var window = JsonConvert.DeserializeObject<StorableWindow>(json);
            var runningErrors = ValidateWindowLayoutItem(window.Running, LayoutWindowType.Running);
            var savedErrors = ValidateWindowLayoutItem(window.Saved, LayoutWindowType.Saved);

            return runningErrors.Union(savedErrors);
        }

        private IEnumerable<string> ValidateWindowLayoutItem(WindowLayoutItem item, LayoutWindowType layoutWindowType)
        {
            // A window may lack a Running or Saved item; a missing one yields no messages.
            if (item != null)
            {
                return ValidateMappings(item.AreaToAppKeyMapping, item.Dto, layoutWindowType);
            }

            return Enumerable.Empty<string>();
        }

        private IEnumerable<string> ValidateMappings(IDictionary<string, string> mappings,
            WindowDto dto, LayoutWindowType layoutWindowType)
        {
            // Each area id found in the DTO's part tree that is not a key in the mapping yields
            // one message naming the window id, the state and the title.
            return GetAreaIds(dto.PartsHolder).Where(id => !mappings.ContainsKey(id))
                .Select(id => $"App Key mapping is missing for area {id} in window {dto.WindowId}/{layoutWindowType} ('{dto.Title}')")
                .ToReadOnlyArray();
        }

        private IEnumerable<string> GetAreaIds(DockableDto dockableDto)
        {
            // Only tabs areas carry ids, one per tab; docking areas are searched recursively, and
            // any other dockable contributes none.
            if (dockableDto is TabsAreaDto tabsAreaDto)
            {
                return tabsAreaDto.Tabs.Select(tab => tab.AreaId.ToString());
            }

            if (dockableDto is DockingAreaDto dockingAreaDto)
            {
                return dockingAreaDto.Dockables.SelectMany(GetAreaIds);
            }

            return Enumerable.Empty<string>();
        }

        private WindowDto GetWindowDto(string key)
        {
            // Blocks the calling thread until the async read finishes; a failed read surfaces from
            // Wait as an AggregateException.
            var task = _layoutManager.Value.GetValueAsync<WindowDto>(key);
            task.Wait();
            return task.Result;
        }

        private Dictionary<string, string> GetMappings(string key)
        {
            var task = _layoutManager.Value.GetValueAsync<Dictionary<string, string>>(key);
            task.Wait();
            return task.Result;
        }
    }
}
