/*
 * Registers window titles with a shared title registry in two phases. The first phase offers each
 * running window's trimmed title, then each saved window's, newest first, and collects only the
 * ones the registry rejects, keyed by window id. The second phase asks the registry to coerce each
 * rejected title and writes the result back into the request's DTOs. A saved window whose title
 * matches its running counterpart's, ignoring case, gets its saved title from the running window's
 * coerced title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// Keeps no per-call state beyond the registry, so all title bookkeeping across calls lives in
    /// that registry.
    /// </summary>
    internal class OpenWindowsRequestRegistrator : IOpenWindowsRequestRegistrator
    {
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;


        public OpenWindowsRequestRegistrator(
            IWindowsTitleRegistry windowsTitleRegistry
        )
        {
            _windowsTitleRegistry = windowsTitleRegistry;
        }


        /// <summary>
        /// The returned map holds only windows whose titles were rejected in the first phase;
        /// windows registered on the first try are absent, and their DTO titles are left unchanged.
        /// </summary>
        public Dictionary<UiKey, WindowTitles> RegisterWindowTitles(OpenWindowsRequest openWindowsRequest)
        {
            var windowsToRename = RegisterUniquesAndGetRenameCandidates(openWindowsRequest);

            return RenameAndRegisterWindows(windowsToRename);
        }


        private Dictionary<UiKey, WindowTitles> RenameAndRegisterWindows(
            Dictionary<UiKey, WindowTitlesWithActivityTimes> windowsToRename)
        {
            var finalTitles = new Dictionary<UiKey, WindowTitles>();

            // ToArray snapshots the query before the loop, because the loop removes entries from
            // the same dictionary, and enumerating a modified dictionary throws.
            foreach (var window in windowsToRename.Where(w => w.Value.Running != null)
                .OrderByDescending(w => w.Value.Running.LastActivityOn).Select(w =>
                    new { w.Key, w.Value.Running, w.Value.Saved }).ToArray())
            {
                // Most recently active running windows are coerced first; a null activity time
                // sorts last in a descending order.
                var runningTitle = _windowsTitleRegistry.CoerceAndSetRunning(window.Key, window.Running.Name);
                var titles = new WindowTitles
                {
                    Running = runningTitle
                };
                finalTitles.Add(window.Key, titles);

                // Writes the coerced title into the request's own DTO, so callers holding the
                // request see the new title.
                window.Running.OriginalDto.Title = runningTitle;

                // For example, running "Docs" and saved "docs" for one id both get their saved
                // title from the running window's coerced title.
                if (window.Running != null && window.Saved != null &&
                    string.Equals(window.Running.Name, window.Saved.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Removing the entry keeps the second loop from registering this saved title
                    // again from its own name.
                    windowsToRename.Remove(window.Key);

                    var savedTitle = _windowsTitleRegistry.CoerceAndSetSaved(window.Key, runningTitle);
                    titles.Saved = savedTitle;
                    window.Saved.OriginalDto.Title = savedTitle;
                }
            }

            // Only saved titles not already handled by a matching running title reach this loop.
            foreach (var window in windowsToRename.Where(w => w.Value.Saved != null).OrderByDescending(w =>
                w.Value.Saved.LastActivityOn).Select(w => new { w.Key, w.Value.Saved }).ToArray())
            {
                var savedTitle = _windowsTitleRegistry.CoerceAndSetSaved(window.Key, window.Saved.Name);
                window.Saved.OriginalDto.Title = savedTitle;

                // A window can have a running entry from the first loop and a saved one here, so
                // both titles are merged into one object.
                if (finalTitles.TryGetValue(window.Key, out var titles))
                    titles.Saved = savedTitle;
                else
                {
                    titles = new WindowTitles
                    {
                        Saved = savedTitle
                    };
                    finalTitles.Add(window.Key, titles);
                }
            }

            return finalTitles;
        }


        private Dictionary<UiKey, WindowTitlesWithActivityTimes> RegisterUniquesAndGetRenameCandidates(
            OpenWindowsRequest openWindowsRequest)
        {
            var windowsToRename = new Dictionary<UiKey, WindowTitlesWithActivityTimes>();

            // Newest windows are offered first, so when titles clash, the older windows are the
            // ones queued for renaming.
            foreach (var w in openWindowsRequest.RunningWindows.OrderByDescending(w => w.OpenedOnEpochTimestamp)
                .ToArray())
            {
                var title = w.Title.Trim();
                var added = _windowsTitleRegistry.TrySetRunning(w.WindowId, title);
                if (!added)
                {
                    var candidate = new WindowDtoTitleInfo(title, w, w.OpenedOnEpochTimestamp);
                    windowsToRename.Add(w.WindowId, new WindowTitlesWithActivityTimes
                    {
                        Running = candidate
                    });
                }
            }

            // A rejected saved title joins any rejected running title already stored for the same
            // window id.
            foreach (var w in openWindowsRequest.SavedWindows.OrderByDescending(w => w.UnloadedOnEpochTimestamp)
                .ToArray())
            {
                var title = w.Title.Trim();
                var added = _windowsTitleRegistry.TrySetSaved(w.WindowId, title);
                if (!added)
                {
                    var candidate = new WindowDtoTitleInfo(title, w, w.UnloadedOnEpochTimestamp);

                    if (windowsToRename.TryGetValue(w.WindowId, out var existent))
                        existent.Saved = candidate;
                    else
                        windowsToRename.Add(w.WindowId, new WindowTitlesWithActivityTimes
                        {
                            Saved = candidate
                        });
                }
            }

            return windowsToRename;
        }


        private class WindowTitlesWithActivityTimes
        {
            public WindowDtoTitleInfo Running { get; set; }

            public WindowDtoTitleInfo Saved { get; set; }
        }

        /// <summary>
        /// Pairs the trimmed title with its source DTO and the timestamp used to order renaming:
        /// opened time for running windows, unloaded time for saved ones.
        /// </summary>
        private class WindowDtoTitleInfo
        {
            public WindowDtoTitleInfo(string name, WindowDto originalDto, long? lastActivityOn)
            {
                Name = name;
                OriginalDto = originalDto;
                LastActivityOn = lastActivityOn;
            }

            public string Name { get; }

            public WindowDto OriginalDto { get; }

            public long? LastActivityOn { get; }
        }
    }
}
