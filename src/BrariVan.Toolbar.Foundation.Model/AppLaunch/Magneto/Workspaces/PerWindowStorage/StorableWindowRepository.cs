/*
 * Reads and writes per-window layout state through the layout manager, with the parser turning the
 * stored Windows node into StorableWindow entries. Every write builds a map from window id to a
 * new value and sends it in one WriteValueAsync call to the current layout's path. The public
 * save, update and delete methods differ only in which of Running, Saved or the whole window they
 * put in that map. LoadSavedLayoutWindows reads any given layout, while LoadAll and every write
 * follow the layout repository's current layout id. Corrupted reads are reported through both
 * events and the corrupted layout reporter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage.Deserialization;
using BrariVan.Toolbar.Foundation.Model.LayoutService;
using Common.Logging;
using GarlaTro.Contracts;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    /// <summary>
    /// Keeps each window of a layout under PerWindow/{layoutId}/Windows/{windowId}, with its Running
    /// and Saved states side by side. Writes of several windows go out as one merge of the Windows
    /// node, where a null value removes what it names. Reads that find damaged windows are read a
    /// second time: damage that is gone then came from the read itself.
    /// </summary>
    [ManualRegistration]
    internal sealed class StorableWindowRepository : IStorableWindowRepository, ICorruptedLayoutDetectedEvent
    {
        private static readonly ILog Log = LogManager.GetLogger<StorableWindowRepository>();

        /// <summary>
        /// Filled with a layout id; for example L1 gives PerWindow/L1/Windows.
        /// </summary>
        private const string WindowsPathTemplate = "PerWindow/{0}/Windows";

        private readonly ILayoutManager _layoutManager;
        private readonly ILayoutRepository _layoutRepository;
        private readonly IStorableWindowsParser _parser;
        private readonly ICorruptedLayoutReporter _corruptedLayoutReporter;

        public StorableWindowRepository(
            ILayoutManager layoutManager,
            ILayoutRepository layoutRepository,
            IStorableWindowsParser parser,
            ICorruptedLayoutReporter corruptedLayoutReporter)
        {
            _layoutManager = layoutManager;
            _layoutRepository = layoutRepository;
            _parser = parser;
            _corruptedLayoutReporter = corruptedLayoutReporter;
        }

        /// <summary>
        /// Both events start with no-op handlers so Read can raise them unconditionally.
        /// </summary>
        public event Action<StorableWindowsParsingResult> OnCorruptedLayout = _ => { };

        public event Action<StorableWindowsParsingResult, StorableWindowsParsingResult> OnCorruptedLayout_CausedByRead = (_, __) => { };

        public async Task<IEnumerable<KeyValuePair<string, StorableWindow>>> LoadAll()
        {
            // No id filter is passed to the parser.
            return (await Read(await GetWindowsPath(), null)).Windows;
        }

        public async Task<IDictionary<string, StorableWindow>> LoadSavedLayoutWindows(UiKey layoutId, string[] windowsIds)
        {
            return (await Read(string.Format(WindowsPathTemplate, layoutId), windowsIds)).Windows;
        }

        public async Task Save(StorableWindow storableWindow)
        {
            // Sends both states, so a null Running or Saved on the window is written as null.
            await WriteWindows(new[] { storableWindow.WindowId }, id => new { storableWindow.Running, storableWindow.Saved });
        }

        public async Task UpdateSaved(WindowLayoutItem savedWindow)
        {
            // Only the Saved property is sent, leaving Running as stored.
            await WriteWindows(new[] { savedWindow.Dto.WindowId }, id => new { Saved = savedWindow });
        }

        public async Task DeleteRunning(UiKey windowId)
        {
            await BulkDeleteRunning(new[] { windowId });
        }

        public async Task Delete(UiKey windowId)
        {
            await BulkDelete(new[] { windowId });
        }

        public async Task BulkDeleteRunning(IEnumerable<UiKey> windowIds)
        {
            // Running is sent as null and Saved is left out, so only the running state is removed.
            await WriteWindows(windowIds, id => new { Running = (object)null });
        }

        public async Task BulkUpdateRunning(IEnumerable<StorableWindow> storableWindows)
        {
            var byId = ById(storableWindows);
            // Windows sharing an id collapse to the last one through ById.
            await WriteWindows(byId.Keys, id => new { byId[id].Running });
        }

        public async Task BulkSave(IEnumerable<StorableWindow> storableWindows)
        {
            var byId = ById(storableWindows);
            await WriteWindows(byId.Keys, id => new { byId[id].Running, byId[id].Saved });
        }

        public async Task BulkDelete(IEnumerable<UiKey> windowIds)
        {
            // A null value for the whole window id removes the window with both its states.
            await WriteWindows(windowIds, id => null);
        }

        public async Task UpdateSavedWindowDto(StorableWindow storableWindow)
        {
            await BulkUpdateSavedWindowDtos(new[] { storableWindow });
        }

        /// <summary>
        /// Only the stored Dto of each Saved state is replaced; its mappings stay as stored.
        /// </summary>
        public async Task BulkUpdateSavedWindowDtos(IEnumerable<StorableWindow> storableWindows)
        {
            // Windows without a Saved state are skipped, and nothing is written for them.
            var byId = ById(storableWindows.Where(w => w.Saved != null));
            // Saved is serialized and only its Dto token is sent inside a Saved object, so the
            // merge touches Saved.Dto alone.
            await WriteWindows(byId.Keys, id => new { Saved = new { Dto = JObject.FromObject(byId[id].Saved)["Dto"] } });
        }

        public async Task SetSavedWindowsOpenedOn(IEnumerable<UiKey> savedWindowIds)
        {
            // Reads from the current layout, the same one WriteWindows later writes to.
            var layoutId = await _layoutRepository.GetCurrentLayoutId();
            var windows = await LoadSavedLayoutWindows(layoutId, savedWindowIds.Select(id => id.ToString()).ToArray());
            // One timestamp is shared by all windows. Ids that are missing or have no Saved state
            // are left out of the update.
            var timestamp = DateTimeUnixTime.GetCurrentUnixTime();
            var saved = windows.Values.Where(w => w.Saved != null).ToArray();
            foreach (var window in saved)
            {
                window.Saved.Dto.OpenedOnEpochTimestamp = timestamp;
            }

            await BulkUpdateSavedWindowDtos(saved);
        }

        private async Task<StorableWindowsParsingResult> Read(string windowsPath, string[] windowsIds)
        {
            var result = _parser.DeserializeWindows(await _layoutManager.GetValueAsync<JObject>(windowsPath), windowsIds);
            // A clean first read returns at once, after a single call to the layout manager.
            if (!result.HasErrors)
            {
                return result;
            }

            var reread = _parser.DeserializeWindows(await _layoutManager.GetValueAsync<JObject>(windowsPath), windowsIds);
            // Equal data means the damage really is stored, so the first result is reported and
            // returned as it is.
            if (JToken.DeepEquals(result.Data, reread.Data))
            {
                Log.Warn($"Corrupted windows found in '{windowsPath}'");
                OnCorruptedLayout(result);
                // Publishing is fire-and-forget; a failure is only logged.
                _corruptedLayoutReporter.PublishCorruptedData(result.Data?.ToString()).IgnoreAwait(Log, "Failed to publish corrupted layout");
                return result;
            }

            // The stored data changed between the reads: windows damaged in the first read only
            // are marked as recovered by the second.
            Log.Warn($"Corrupted windows found in '{windowsPath}', reread gave other data");
            // Entries come from the reread, so windows present only in the first read are dropped.
            // For example, window A damaged then clean becomes the reread window with the first
            // Problem and RecoveredByReread; a window damaged in both reads keeps its reread
            // entry.
            var entries = reread.Entries.Values.Select(entry =>
            {
                if (entry.Problem == LayoutProblem.None
                    && result.Entries.TryGetValue(entry.WindowId, out var first)
                    && first.Problem != LayoutProblem.None)
                {
                    return new StorableWindowsParsingResultEntry
                    {
                        WindowId = entry.WindowId,
                        Window = entry.Window,
                        Problem = first.Problem,
                        Recovery = StorableWindowsRecoveryStatus.RecoveredByReread
                    };
                }

                return entry;
            });
            var recovered = new StorableWindowsParsingResult(entries.ToArray(), reread.Data);
            OnCorruptedLayout_CausedByRead(result, recovered);
            _corruptedLayoutReporter.PublishCorruptedData(result.Data?.ToString(), reread.Data?.ToString()).IgnoreAwait(Log, "Failed to publish corrupted layout");
            return recovered;
        }

        private async Task WriteWindows(IEnumerable<UiKey> windowIds, Func<UiKey, object> valueOf)
        {
            // Duplicate ids are removed before the dictionary is built, because ToDictionary
            // throws on a repeated key. An empty set writes nothing.
            var ids = windowIds.Distinct().ToArray();
            if (ids.Any())
            {
                // Keys are the id strings, and valueOf is called once per id.
                var changes = ids.ToDictionary(id => id.ToString(), valueOf);
                await _layoutManager.WriteValueAsync(await GetWindowsPath(), changes);
            }
        }

        private static Dictionary<UiKey, StorableWindow> ById(IEnumerable<StorableWindow> storableWindows)
        {
            var byId = new Dictionary<UiKey, StorableWindow>();
            foreach (var window in storableWindows)
            {
                // A later window with the same id overwrites the earlier one.
                byId[window.WindowId] = window;
            }

            return byId;
        }

        private async Task<string> GetWindowsPath()
        {
            // The layout id is fetched on every call, so reads and writes follow a change of
            // current layout.
            return string.Format(WindowsPathTemplate, await _layoutRepository.GetCurrentLayoutId());
        }
    }
}
