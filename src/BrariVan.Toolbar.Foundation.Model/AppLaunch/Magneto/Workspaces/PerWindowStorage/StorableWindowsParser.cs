/*
 * Turns a JSON object, whose property names are window ids and whose values hold "Running" and
 * "Saved" layout entries, into StorableWindow objects keyed by id. DeserializeWindows calls
 * ParseWindow twice per window. When only one state throws during deserialization, it rebuilds
 * that state from the other. When neither usable state remains, it drops the window. Raw tokens of
 * every corrupted window go to the corrupted-layout reporter, and ShowWarning raises one summary
 * message through OnCorruptedLayoutDetected. A state that is simply absent parses to null and does
 * not count as corruption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.LayoutService;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    [ManualRegistration]
    internal class StorableWindowsParser : ICorruptedLayoutDetectedEvent, IStorableWindowsParser
    {
        private static readonly ILog Log = LogManager.GetLogger<StorableWindowsParser>();

        /// <summary>
        /// Receives the raw JSON of each corrupted window once parsing of all windows has finished.
        /// </summary>
        private readonly ICorruptedLayoutReporter _corruptedLayoutReporter;

        /// <summary>
        /// The event starts with a no-op handler, so ShowWarning can invoke it directly even when
        /// nobody has subscribed.
        /// </summary>
        public event Action<string> OnCorruptedLayoutDetected = _ => { };

        public StorableWindowsParser(ICorruptedLayoutReporter corruptedLayoutReporter)
        {
            _corruptedLayoutReporter = corruptedLayoutReporter;
        }

        /// <summary>
        /// With windowsIds null every property is parsed. Otherwise only properties whose names are
        /// in windowsIds are parsed, and requested ids with no matching property are absent from
        /// the result.
        /// </summary>
        public StorableWindowsParsingResult DeserializeWindows(JObject data, string[] windowsIds = null)
        {
            List<string> restoredWindowIds = new();
            List<string> removedWindowIds = new();
            Dictionary<string, StorableWindow> windows = new();

            // Null data returns three empty collections and skips reporting and warnings.
            if (data == null)
            {
                return new StorableWindowsParsingResult(windows, restoredWindowIds, removedWindowIds);
            }

            Dictionary<string, JToken> corruptedData = new();
            List<string> restoredViewsMessages = new();
            List<string> removedViewsMessages = new();

            var views = data.Children<JProperty>().ToArray();

            if (windowsIds != null)
            {
                // Duplicate ids in windowsIds collapse in the set, so each matching property is
                // still parsed once.
                var idsHashset = windowsIds.ToHashSet();
                views = views.Where(p => idsHashset.Contains(p.Name))
                             .ToArray();
            }

            foreach (var view in views)
            {
                string viewId = view.Name;

                // Both states are parsed before either is used, so a failure in one never prevents
                // the other from being examined.
                var runningResult = ParseWindow(view, "Running", viewId);
                var savedResult = ParseWindow(view, "Saved", viewId);

                var saved = savedResult.Value;
                var running = runningResult.Value;

                // Corruption means a thrown exception only; a window whose two states are both
                // missing is still added below with null running and saved values.
                bool isCorrupted = runningResult.IsDeserializationFailed || savedResult.IsDeserializationFailed;

                if (isCorrupted)
                {
                    corruptedData.Add(viewId, view.Value);
                    // Example: Running throws and Saved parses, so the window keeps the saved
                    // object as its running state too and gets a "restored" message.
                    if (runningResult.IsDeserializationFailed && !savedResult.IsDeserializationFailed && saved != null)
                    {
                        running = saved;
                        restoredViewsMessages.Add(BuildSavedToRunningMessage(saved.Dto.Title));
                    }

                    // Only this direction adds the id to restoredWindowIds, so
                    // RestoredSavedWindowIds lists windows whose saved state was rebuilt, not
                    // those whose running state was.
                    if (savedResult.IsDeserializationFailed && !runningResult.IsDeserializationFailed && running != null)
                    {
                        saved = running;
                        restoredViewsMessages.Add(BuildRunningToSavedMessage(running.Dto.Title));
                        restoredWindowIds.Add(viewId);
                    }

                    // Reached when both states threw, or when one threw and the other was missing.
                    // Example: Running throws and Saved is absent, so the window is left out of
                    // the result and reported as removed.
                    if (saved == null && running == null)
                    {
                        removedViewsMessages.Add(BuildRemovedViewMessage(viewId));
                        removedWindowIds.Add(viewId);
                        continue;
                    }
                }

                windows.Add(viewId, new StorableWindow(UiKey.Create(viewId), running, saved));
            }

            // corruptedData holds both repaired and removed windows. Each corrupted window adds
            // exactly one message to one of the two lists, so ShowWarning always has at least one
            // message here.
            if (corruptedData.Any())
            {
                _corruptedLayoutReporter.PublishCorruptedData(corruptedData);
                ShowWarning(restoredViewsMessages, removedViewsMessages);
            }

            return new StorableWindowsParsingResult(windows, restoredWindowIds, removedWindowIds);
        }

        /// <summary>
        /// Picks one text. If only repairs happened, one repair gives its own message and several
        /// give a count. Removals alone follow the same rule. If both happened, two counts are
        /// joined, e.g. 2 repaired and 1 removed gives "2 views repaired and 1 view has been
        /// removed from your layout".
        /// </summary>
        private void ShowWarning(List<string> restoredViewsMessages, List<string> removedViewsMessages)
        {
            var message = "";
            if (!removedViewsMessages.Any())
            {
                message = restoredViewsMessages.Count == 1
                              ? restoredViewsMessages.Single()
                              : BuildRepairedViewsMessage(restoredViewsMessages.Count);
            }
            else if (!restoredViewsMessages.Any())
            {
                message = removedViewsMessages.Count == 1
                              ? removedViewsMessages.Single()
                              : BuildRemovedViewsMessage(removedViewsMessages.Count);
            }
            else
            {
                message = BuildRepairedViewsMessage(restoredViewsMessages.Count) + " and " + BuildRemovedViewsMessage(removedViewsMessages.Count);
            }

            OnCorruptedLayoutDetected(message);
        }

        private string BuildSavedToRunningMessage(string title)
        {
            return $"Running state of view '{title}' is corrupted and has been restored from saved state";
        }

        private string BuildRunningToSavedMessage(string title)
        {
            return $"Saved state of view '{title}' is corrupted and has been restored from running state";
        }

        private string BuildRemovedViewMessage(string id)
        {
            return $"View '{id}' corrupted and has been removed from your layout";
        }

        /// <summary>
        /// Pluralizes by count, e.g. 1 gives "1 view repaired" and 3 gives "3 views repaired".
        /// </summary>
        private string BuildRepairedViewsMessage(int count)
        {
            return $"{count} view{(count == 1 ? string.Empty : "s")} repaired";
        }

        private string BuildRemovedViewsMessage(int count)
        {
            return count == 1
                       ? $"{count} view has been removed from your layout"
                       : $"{count} views have been removed from your layout";
        }

        /// <summary>
        /// A missing field gives a null value with no failure flag. Any exception from ToObject is
        /// logged and gives a null value with the flag set, so callers can tell absent from broken.
        /// </summary>
        private WindowParsingResult ParseWindow(JProperty view, string fieldName, string viewId)
        {
            var savedToken = view.Value[fieldName];
            WindowLayoutItem value = null;
            bool isFailed = false;
            if (savedToken != null)
            {
                try
                {
                    value = savedToken.ToObject<WindowLayoutItem>();
                }
                catch (Exception e)
                {
                    Log.Error($"Failed '{fieldName}' state deserialization for view '{viewId}'", e);
                    isFailed = true;
                }
            }

            return new WindowParsingResult(value, isFailed);
        }

        /// <summary>
        /// Pairs the parsed value with the failure flag, because a null Value alone cannot separate
        /// a missing state from a corrupted one.
        /// </summary>
        private class WindowParsingResult
        {
            public WindowParsingResult(WindowLayoutItem value, bool isDeserializationFailed)
            {
                Value = value;
                IsDeserializationFailed = isDeserializationFailed;
            }

            public WindowLayoutItem Value { get; }

            public bool IsDeserializationFailed { get; }
        }
    }

    /// <summary>
    /// Result of DeserializeWindows: the windows that survived, the ids whose saved state was
    /// rebuilt from running state, and the ids that were dropped.
    /// </summary>
    internal class StorableWindowsParsingResult
    {
        public StorableWindowsParsingResult(
            Dictionary<string, StorableWindow> windows,
            IEnumerable<string> restoredSavedWindowIds,
            IEnumerable<string> removedWindowIds)
        {
            Windows = windows;
            RestoredSavedWindowIds = restoredSavedWindowIds;
            RemovedWindowIds = removedWindowIds;
        }

        public Dictionary<string, StorableWindow> Windows { get; }

        public IEnumerable<string> RestoredSavedWindowIds { get; }

        public IEnumerable<string> RemovedWindowIds { get; }
    }
}
