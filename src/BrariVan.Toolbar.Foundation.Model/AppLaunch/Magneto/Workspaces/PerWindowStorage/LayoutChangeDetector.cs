/*
 * Decides whether a window's current layout differs from its saved version. The running window's
 * per-area inner layouts come from the extractor, and each area id found in either the saved
 * mapping or the running layouts is checked on its own. Any differing area means the window has
 * unsaved changes. A window with no saved copy counts as changed only when some area holds a
 * layout that is not empty, not that area's default, and not the recognized placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    [ManualRegistration]
    class LayoutChangeDetector : ILayoutChangeDetector
    {
        private readonly IInnerLayoutExtractor _innerLayoutExtractor;

        private static readonly ILog Log = LogManager.GetLogger<LayoutChangeDetector>();

        public LayoutChangeDetector(IInnerLayoutExtractor innerLayoutExtractor)
        {
            _innerLayoutExtractor = innerLayoutExtractor;
        }

        /// <summary>
        /// saved may be null for a never-saved window, but running and currentWindowState are
        /// dereferenced without checks. A saved item for a different window id throws
        /// InvalidOperationException.
        /// </summary>
        public bool HasWindowLayoutUnsavedChanges(WindowLayoutItem saved, WindowLayoutData running, WindowLayoutItem currentWindowState)
        {
	        if (saved != null && saved.Dto.WindowId != running.WindowDto.WindowId)
            { 
                Log.Error("Trying to compare different windows");
                throw new InvalidOperationException($"Trying to compare different windows");
            }
            var runningAreaToInnerLayouts = _innerLayoutExtractor.ExtractWindowLayout(running, currentWindowState);

            var areaIds = saved?.AreaToInnerLayoutMapping.Keys;

            // Saved areas {a, b} and running areas {b, c} check a, b and c. Here a, which has no
            // running layout, alone already reports a change.
            return (areaIds ?? Enumerable.Empty<string>()).Union(runningAreaToInnerLayouts.Keys).ToHashSet()
	            .Select(areaId => HasWindowLayoutUnsavedChanges(
		            runningAreaToInnerLayouts, 
		            currentWindowState.DefaultLayouts, 
		            areaId, 
		            saved))
	            .Any(hasChanges => hasChanges);
        }

        private static bool HasWindowLayoutUnsavedChanges(IDictionary<string, string> runningAreaToInnerLayouts,
	        IDictionary<string, string> defaultLayouts,
	        string areaId, WindowLayoutItem saved)
        {
            defaultLayouts = defaultLayouts ?? new Dictionary<string, string>();

            // Starting time changes to reload existed apps
            var hasRunningLayout = runningAreaToInnerLayouts.ContainsKey(areaId);
            var hasSavedConfig = saved?.AreaToInnerLayoutMapping.ContainsKey(areaId) ?? false;
            var newApp = saved == null;
            // A never-saved window with nothing running in this area has no change.
            if (!hasRunningLayout && newApp)
            {
               return false;
            }

            // Still starting time changes, but for new apps
            if (hasRunningLayout && newApp)
            {
                var layout = runningAreaToInnerLayouts[areaId];
                defaultLayouts.TryGetValue(areaId, out var defaultLayout);
                defaultLayout = defaultLayout ?? string.Empty;

                // A missing default becomes an empty string. The match against the default is
                // exact and case-sensitive, unlike the saved comparison below.
                return !(layout == null
                         || layout == "[]"
                         || layout == "{}"
                         || string.IsNullOrEmpty(layout.Trim())
                         || SkipSaveConfirmationHack(layout)
                         || layout.Equals(defaultLayout));
            }

            // An area present on only one side counts as a change.
            if (!hasRunningLayout || !hasSavedConfig)
            {
                return true;
            }

            var savedConfig = saved.AreaToInnerLayoutMapping[areaId];
            var runningConfig = runningAreaToInnerLayouts[areaId];
            // Compares the raw strings ignoring case only. Differences in whitespace or key order
            // still count as changes.
            if (!string.Equals(savedConfig, runningConfig, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the layout parses as a JSON object whose specific property equals
        /// the fixed marker string. JSON arrays and unparsable text make JObject.Parse throw, which
        /// gives false.
        /// </summary>
        private static bool SkipSaveConfirmationHack(string innerLayout)
        {
            try
            {
				JToken isDbMessengerGhostTab = JObject.Parse(innerLayout)["toolbarMagnetoWebAppToBeMigratedToIsPopupWindow"];
                return isDbMessengerGhostTab?.ToString() == "AP20.1_true_96270D04-6131-459E-B7CF-FF4C8B146BA7";
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
