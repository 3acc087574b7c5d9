/*
 * Sends layout-window analytics events only for windows whose reported fields changed since the
 * last report, keeping a per-user JSON file of what was last sent. ReportAllWindows loads that
 * file into a map from window id to signature string. It builds one event per running and saved
 * window, reduces each event to a signature, and returns early when nothing differs. Otherwise it
 * drops events whose signature matches the stored one, enqueues the rest and overwrites the file
 * with the new signatures. That file is the only state kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Layout.LayoutWindows;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;
using WindowLayoutItem = BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage.WindowLayoutItem;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    public class WindowsReporter : IWindowsReporter
    {
        private readonly BrariVan.Toolbar.DataAccess.Analytic.Autopush.IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
        private readonly BrariVan.Toolbar.Foundation.FileCache.IFileStorage _fileStorage;
        private readonly BrariVan.Toolbar.Foundation.Serialization.IJsonSerializer _jsonSerializer;
        private const string LayoutWindowsStorageFileName = "ReportedWindows.json";
        
        private ILog Log = LogManager.GetLogger<WindowsReporter>();

        public WindowsReporter(IAutopushAnalyticServiceClient autopushAnalyticServiceClient, IFileStorageFactory fileStorageFactory, IToolbarDirectoriesProvider toolbarDirectoriesProvider, IJsonSerializer jsonSerializer)
        {
            _autopushAnalyticServiceClient = autopushAnalyticServiceClient;
            _jsonSerializer = jsonSerializer;
            _fileStorage = fileStorageFactory.Create(Path.Combine(toolbarDirectoriesProvider.UserSettingsDirectory, LayoutWindowsStorageFileName));
        }

        public void ReportAllWindows(WindowLayoutItem[] runningWindows, WindowLayoutItem[] savedWindows, WindowLayoutItem[] savedLayoutWindows)
        {
            string reportedWindowsJson = _fileStorage.Load();

            // Starts empty so that a missing, empty or unreadable file means every window counts
            // as not yet reported.
            Dictionary<string, string> pushedWindows = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(reportedWindowsJson))
            {
                try
                {
                    pushedWindows = _jsonSerializer.Deserialize<Dictionary<string, string>>(reportedWindowsJson);
                }
                catch (Exception e)
                {
                    Log.Error("Failed to read layout windows", e);
                    // The unreadable file is deleted and this call goes on with the empty map, so
                    // every current window is reported.
                    _fileStorage.Remove();
                }
            }

            Dictionary<string, LayoutWindowEvent> layoutWindowEvents = new Dictionary<string, LayoutWindowEvent>();

            foreach (WindowLayoutItem item in runningWindows)
            {
                string windowId = item.Dto.WindowId.ToString();
                layoutWindowEvents[windowId] = LayoutWindowEvent.Create(
                    windowId,
                    item.AreaToAppKeyMapping.Count,
                    item.AreaToAppKeyMapping.Values,
                    LayoutWindowType.NewWindow);
            }

            // Ids of saved windows that belong to a saved layout, used to tag each saved window as
            // Saved rather than Running.
            HashSet<UiKey> layoutWindowIds = new HashSet<UiKey>(savedLayoutWindows.Select(item => item.Dto.WindowId));

            // Runs after the running windows, so a saved window with the same id replaces that
            // window's NewWindow event.
            foreach (WindowLayoutItem item in savedWindows)
            {
                string windowId = item.Dto.WindowId.ToString();
                layoutWindowEvents[windowId] = LayoutWindowEvent.Create(
                    windowId,
                    item.AreaToAppKeyMapping.Count,
                    item.AreaToAppKeyMapping.Values,
                    layoutWindowIds.Contains(item.Dto.WindowId) ? LayoutWindowType.Saved : LayoutWindowType.Running);
            }

            // Signature per window: the event's data values, minus timestamp, event id, event type
            // and w_key, sorted by field name and joined with ';'. For example, fields b=2 and a=1
            // give "1;2". Leaving out the per-event fields keeps an unchanged window from looking
            // different on each call.
            Dictionary<string, string> updatedWindows = layoutWindowEvents.ToDictionary(
                @event => @event.Key,
                @event => string.Join(";", @event.Value.Data
                    .Where(pair => !FieldsToSkip.Contains(pair.Key))
                    .OrderBy(pair => pair.Key)
                    .Select(pair => pair.Value.ToString())));

            if (updatedWindows.SequenceEqual(pushedWindows.OrderBy(pair => pair.Key)))
            {
                return; // Nothing changed since last time
            }

            // With no stored signatures every event is sent; otherwise only windows whose
            // signature is new or different keep their event.
            if (pushedWindows.Any())
            {
                foreach (KeyValuePair<string, string> updated in updatedWindows.ToList())
                {
                    string pushedWindow;

                    if (pushedWindows.TryGetValue(updated.Key, out pushedWindow) &&
                        updated.Value == pushedWindow)
                    {
                        layoutWindowEvents.Remove(updated.Key);
                    }
                }
            }

            // Windows present in the stored map but absent now produce no event; they drop out
            // when the file is overwritten below.
            _autopushAnalyticServiceClient.EnqueueEventsPublish(layoutWindowEvents.Values);

            // Stores the full new signature map, not only the changed entries, so the next call
            // compares against the complete current state.
            _fileStorage.Store(_jsonSerializer.Serialize(updatedWindows, Formatting.None));
        }

        private static readonly HashSet<string> FieldsToSkip = new HashSet<string>()
        {
            AutopushEventFields.EventTimeStamp, AutopushEventFields.EventId, AutopushEventFields.EventType, "w_key"
        };
    }
}
