/*
 * Backs the persona-to-per-window layout migration by reading and writing values through the
 * layout manager. Per-layout reads go to "PerWindow/<id>". Each is reduced to the layout's window
 * ids and its latest change time, then cached per id for the instance's lifetime. A version marker
 * decides whether migration is needed and is written once migration is applied. Deletion writes
 * null values under "PerWindow", and renaming writes nested name nodes under the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.LayoutService;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration
{
    [ManualRegistration]
    internal class LayoutMigrationRepository : ILayoutMigrationRepository
    {
        private readonly ILayoutManager _layoutManager;
        private readonly INoLayoutFlagProvider _noLayoutFlagProvider;
        /// <summary>
        /// Holds the first result read for each layout id. Entries are never removed, so later
        /// calls keep returning that result even after writes made by this class.
        /// </summary>
        private readonly Dictionary<string, LayoutInfo> _layoutUpdateDateCache = new Dictionary<string, LayoutInfo>();
        /// <summary>
        /// A missing or empty value at this path means migration has not been applied.
        /// </summary>
        private const string MigrationVersionPath = "Version/NamedLayoutMigration";

        public LayoutMigrationRepository(ILayoutManager layoutManager, INoLayoutFlagProvider noLayoutFlagProvider)
        { 
            _layoutManager = layoutManager;
            _noLayoutFlagProvider = noLayoutFlagProvider;
        }

        /// <summary>
        /// A layout with no stored data also counts as empty, because GetLayoutInfo then yields an
        /// empty id array.
        /// </summary>
        public async Task<bool> IsEmptyLayout(string layoutId)
        {
            return !(await GetLayoutInfo(layoutId)).WindowIds.Any();
        }

        public async Task<string[]> GetLayoutWindowIds(string layoutId)
        {
            return (await GetLayoutInfo(layoutId)).WindowIds;
        }
        
        public async Task<DateTime?> GetLayoutUpdateDate(string layoutId)
        {
            return (await GetLayoutInfo(layoutId)).UpdatedOn;
        }

        public async Task<bool> IsMigrationRequired()
        {
            // The no-layout flag short-circuits before any read from the layout manager.
            if (_noLayoutFlagProvider.NoLayout)
                return false;
            return string.IsNullOrEmpty(await _layoutManager.GetValueAsync<string>(MigrationVersionPath));
        }
        
        public async Task SetMigrationApplied(string toolbarVersion)
        {
            await _layoutManager.WriteValueAsync(MigrationVersionPath, toolbarVersion);
        }

        public async Task<bool> IsRoamingLayout()
        {
            return await _layoutManager.IsRoamingLayout();
        }

        public async Task<string> GetFullLayoutDump()
        {
            // Serializes the whole "PerWindow" subtree; if the read returns null, the result is
            // the JSON text null.
            var data = await _layoutManager.GetValueAsync<Newtonsoft.Json.Linq.JObject>("PerWindow");
            return JsonConvert.SerializeObject(data);
        }
        
        public async Task DeleteLayouts(IEnumerable<string> layoutIds)
        {
            // Distinct keeps ToDictionary from throwing on repeated ids. An empty input skips the
            // write entirely.
            var ids = layoutIds.Distinct().ToArray();
            if (ids.Any())
            {
                // Each id maps to a null value, and all of them go out in a single write under
                // "PerWindow".
                var deletedValues = ids.ToDictionary<string, string, object>(id => id, id => null);
                await _layoutManager.WriteValueAsync("PerWindow", deletedValues);
            }
        }
        
        public async Task SetLayoutNames(Dictionary<string, string> layoutNames)
        {
            // An empty map skips the write.
            if (layoutNames.Any())
            {
                var changes = layoutNames.ToDictionary(
                    item => item.Key,
                    item =>CreateLayoutNameNode(item.Value)
                    );
                await _layoutManager.WriteValueAsync("PerWindow", changes);
            }
        }

        /// <summary>
        /// Builds the node stored under one layout id, with the name held innermost in
        /// SavedMetadataDto.
        /// </summary>
        private object CreateLayoutNameNode(string name)
        {
            return new LayoutNameDto<LayoutSessionDto<SavedMetadataDto<string>>>(
                new LayoutSessionDto<SavedMetadataDto<string>>(new SavedMetadataDto<string>(name)));
        }

        /// <summary>
        /// On a cache miss, missing data gives a null update date and an empty id array. The result
        /// is cached either way.
        /// </summary>
        private async Task<LayoutInfo> GetLayoutInfo(string layoutId)
        {
            if (!_layoutUpdateDateCache.ContainsKey(layoutId))
            {
                var layoutData = await _layoutManager.GetValueAsync<MachineJson>("PerWindow/" + layoutId);
                var windowIds = layoutData?.Windows?.Keys?.ToArray() ?? new string[0];
                var updatedOn = layoutData?.ChangedOn();
                _layoutUpdateDateCache.Add(layoutId, new LayoutInfo(updatedOn, windowIds));
            }

            return _layoutUpdateDateCache[layoutId];
        }

        
        private class LayoutInfo
        {
            public LayoutInfo(DateTime? updatedOn, string[] windowIds)
            {
                UpdatedOn = updatedOn;
                WindowIds = windowIds;
            }

            public DateTime? UpdatedOn { get;  }
            public string[] WindowIds { get;  }
        }

        private class MachineJson
        {
            public Dictionary<string, WindowJson> Windows { get; set; }
            public LayoutJson Layout { get; set; }

            /// <summary>
            /// Returns the latest of the layout's saved time and each window's change time, or null
            /// when none is known. For example, a layout saved at 10:00 with one window changed at
            /// 10:05 returns 10:05.
            /// </summary>
            public DateTime? ChangedOn()
            {
                var dates = new List<DateTime?>();
                dates.Add(Layout?.Saved?.UpdatedOn);
                if (Windows != null)
                {
                    // Running takes precedence, so a window's Saved time is ignored whenever
                    // Running is present.
                    var windowUpdates = Windows.Select(w => w.Value.Running ?? w.Value.Saved)
                        .Where(w => w != null)
                        .Select(w => w.ChangedOn());
                    dates = dates.Concat(windowUpdates).ToList();
                }

                dates = dates.Where(d => d.HasValue).ToList();
                return dates.Any() ? dates.Max() : default(DateTime?);
            }
        }

        private class LayoutJson
        {
            public SavedLayoutJson Saved { get; set; }
        }

        private class SavedLayoutJson
        {
            public DateTime? UpdatedOn { get; set; }
        }

        private class WindowJson
        {
            public WindowLayoutItemJson Running { get; set; }

            public WindowLayoutItemJson Saved { get; set; }

        }

        private class WindowLayoutItemJson
        {
            public string Dto { get; set; }
            public DateTime? UpdatedOn { get; set; }
            
            private WindowDtoJson _dtoJson = null;

            /// <summary>
            /// Dto holds embedded JSON text. It is deserialized on first access and reused
            /// afterwards.
            /// </summary>
            private WindowDtoJson GetDto()
            {
                if (_dtoJson == null)
                {
                    _dtoJson = Newtonsoft.Json.JsonConvert.DeserializeObject<WindowDtoJson>(Dto);
                }
                return _dtoJson;
            }

            /// <summary>
            /// JsonIgnore keeps these computed values out of (de)serialization.
            /// </summary>
            [JsonIgnore]
            public DateTime? UnloadedOn => GetDto().UnloadedOn();

            [JsonIgnore]
            public DateTime? OpenedOn => GetDto().OpenedOn();

            /// <summary>
            /// Reading OpenedOn or UnloadedOn triggers the lazy parse of Dto.
            /// </summary>
            public DateTime? ChangedOn()
            {
                DateTime?[] dates = { UpdatedOn, OpenedOn, UnloadedOn };
                dates = dates.Where(d => d.HasValue).ToArray();
                return dates.Any() ? dates.Max() : default(DateTime?);
            }
        }

        private class WindowDtoJson
        {
            /// <summary>
            /// The two JSON names differ, but both values are treated as whole seconds since the
            /// Unix epoch.
            /// </summary>
            [JsonProperty("unloadedOnTimestamp")]
            public long? UnloadedOnTimestamp { get; set; }
            [JsonProperty("openedOnEpochTimestamp")]
            public long? OpenedOnEpochTimestamp { get; set; }
            public DateTime? UnloadedOn()
            {
                return Convert(UnloadedOnTimestamp);
            }
            public DateTime? OpenedOn()
            {
                return Convert(OpenedOnEpochTimestamp);
            }
            private static DateTime? Convert(long? epochTimestamp)
            {
                if (epochTimestamp != null)
                    return DateTimeFromUnixTimestampSeconds((long) epochTimestamp);
                return null;
            }

            private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            /// <summary>
            /// The result is UTC; for example, 86400 yields one day after the epoch.
            /// </summary>
            private static DateTime DateTimeFromUnixTimestampSeconds(long seconds)
            {
                return UnixEpoch.AddSeconds(seconds);
            }
        }
    }
}
