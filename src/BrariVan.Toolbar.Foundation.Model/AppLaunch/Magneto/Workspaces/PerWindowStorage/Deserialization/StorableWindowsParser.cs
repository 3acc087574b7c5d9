/*
 * Turns a JSON object whose properties are keyed by window id into per-window parse entries, each
 * with a Running and a Saved layout. DeserializeWindows can narrow the properties to the requested
 * ids, then sends each one through DeserializeWindow. DeserializeWindow parses both states with
 * ParseWindow. When only one state fails, it copies the other state over the failed one and
 * records the problem and the recovery status. ParseWindow counts two things as errors: a
 * deserialization exception, and the injected validator reporting missing area-to-app-key
 * mappings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Workspaces;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage.Deserialization
{
    [ManualRegistration]
    internal class StorableWindowsParser : IStorableWindowsParser
    {
        private static readonly ILog Log = LogManager.GetLogger<StorableWindowsParser>();
        private readonly IMappingsValidator _mappingsValidator;

        public StorableWindowsParser(IMappingsValidator mappingsValidator)
        {
            _mappingsValidator = mappingsValidator;
        }

        public StorableWindowsParsingResult DeserializeWindows(JObject data, string[] windowsIds = null)
        {
            // A null input gives an empty result instead of throwing.
            if (data == null)
            {
                return new StorableWindowsParsingResult();
            }

            IEnumerable<JProperty> properties = data.Children<JProperty>();
            if (windowsIds != null)
            {
                // Ids are matched exactly against property names. Requested ids that have no
                // property are ignored, and duplicate ids collapse in the set.
                var idsHashset = windowsIds.ToHashSet();
                properties = properties.Where(p => idsHashset.Contains(p.Name));
            }

            // The source JObject is handed to the result together with the per-window entries.
            return new StorableWindowsParsingResult(properties.Select(DeserializeWindow), data);
        }

        private StorableWindowsParsingResultEntry DeserializeWindow(JProperty view)
        {
            Log.Debug("Deserializing window " + view.Name);
            var viewId = view.Name;
            var result = new StorableWindowsParsingResultEntry { WindowId = viewId };

            // A state whose property is absent comes back with a null Value and no error, so it
            // counts as successful.
            var runningParse = ParseWindow(view, nameof(StorableWindow.Running), viewId);
            var savedParse = ParseWindow(view, nameof(StorableWindow.Saved), viewId);
            var saved = savedParse.Value;
            var running = runningParse.Value;

            // Recovery happens only when exactly one side fails. If both fail, the window is
            // marked unrecoverable, and it is dropped by the both-null check only when both values
            // are null.
            if (!runningParse.IsSuccessful || !savedParse.IsSuccessful)
            {
                // Example: Running throws, giving ParsingFailed, and Saved parses to a layout.
                // Then running points at that same Saved object, Problem is ParsingFailed, and
                // Recovery is RecoveredRunningFromSaved.
                if (!runningParse.IsSuccessful && savedParse.IsSuccessful)
                {
                    result.Problem = runningParse.Error ?? LayoutProblem.Unknown;
                    // If Saved is absent, running keeps whatever ParseWindow left: null after an
                    // exception, or the layout that failed mapping validation. In the second case
                    // the window is still built below, with an Unrecoverable status.
                    if (saved != null)
                    {
                        Log.Warn($"Running instance of view {viewId} is corrupted ({runningParse.Error}), restoring from Saved.");
                        running = saved;
                        result.Recovery = StorableWindowsRecoveryStatus.RecoveredRunningFromSaved;
                    }
                    else
                    {
                        Log.Warn($"Running instance of view {viewId} is corrupted ({runningParse.Error}), and Saved is null.");
                        result.Recovery = StorableWindowsRecoveryStatus.Unrecoverable;
                    }
                }

                if (!savedParse.IsSuccessful && runningParse.IsSuccessful)
                {
                    result.Problem = savedParse.Error ?? LayoutProblem.Unknown;
                    if (running != null)
                    {
                        Log.Warn($"Saved instance of view {viewId} is corrupted ({savedParse.Error}), restoring from Running.");
                        saved = running;
                        result.Recovery = StorableWindowsRecoveryStatus.RecoveredSavedFromRunning;
                    }
                    else
                    {
                        Log.Warn($"Saved instance of view {viewId} is corrupted ({savedParse.Error}), and Running is null.");
                        result.Recovery = StorableWindowsRecoveryStatus.Unrecoverable;
                    }
                }

                if (!savedParse.IsSuccessful && !runningParse.IsSuccessful)
                {
                    Log.Warn($"Both instances of view {viewId} are corrupted (Saved: {savedParse.Error}, Running: {runningParse.Error}).");
                    // When both states fail, the Saved error takes precedence for Problem.
                    result.Problem = savedParse.Error ?? runningParse.Error ?? LayoutProblem.Unknown;
                    result.Recovery = StorableWindowsRecoveryStatus.Unrecoverable;
                }

                // Both values are also null when one state threw and the other was absent. This
                // check sits inside the failure branch, so a window with both states absent and no
                // errors still gets a StorableWindow holding two nulls.
                if (saved == null && running == null)
                {
                    // both are corrupted
                    Log.Warn("View " + viewId + " is corrupted and will be removed.");
                    result.Problem = savedParse.Error ?? runningParse.Error ?? LayoutProblem.Unknown;
                    result.Recovery = StorableWindowsRecoveryStatus.Unrecoverable;
                    return result;
                }
            }

            Log.Debug($"Deserialized window {view.Name}, problem: {result.Problem}, recovery: {result.Recovery}");

            // After a recovery, running and saved refer to the same WindowLayoutItem instance.
            result.Window = new StorableWindow(
                UiKey.Create(viewId),
                running,
                saved);

            return result;
        }

        /// <summary>
        /// An exception from ToObject leaves Value null and sets ParsingFailed. An exception from
        /// the validator happens after Value is assigned, so the parsed layout is kept alongside
        /// ParsingFailed. A validator failure without an exception keeps the layout and sets
        /// MissingAreaToAppKeyMappings.
        /// </summary>
        private WindowParsingResult ParseWindow(JProperty view, string savedOrRunning, string viewId)
        {
            var result = new WindowParsingResult();
            var token = view.Value[savedOrRunning];
            if (token != null)
            {
                try
                {
                    result.Value = token.ToObject<WindowLayoutItem>();
                    if (result.Value != null)
                    {
                        var corrupted = _mappingsValidator.GetMissingAppKeyToAreaMappings(result.Value).Any();

                        if (corrupted)
                        {
                            Log.Warn($"Area to App Key mappings are missing in '{savedOrRunning}' state for view '{viewId}'");
                            result.Error = LayoutProblem.MissingAreaToAppKeyMappings;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Failed '" + savedOrRunning + "' state deserialization for view '" + viewId + "'", e);
                    result.Error = LayoutProblem.ParsingFailed;
                }
            }

            return result;
        }

        private class WindowParsingResult
        {
            public WindowLayoutItem Value { get; set; }

            public LayoutProblem? Error { get; set; }

            /// <summary>
            /// Both a null Error and LayoutProblem.None count as success.
            /// </summary>
            public bool IsSuccessful => Error == null || Error == LayoutProblem.None;
        }
    }
}
