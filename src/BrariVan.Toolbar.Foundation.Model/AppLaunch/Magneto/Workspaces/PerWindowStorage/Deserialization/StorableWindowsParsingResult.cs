/*
 * Builds an immutable summary from a set of per-window parse entries, with everything derived once
 * in the constructor. It indexes the entries by window id and splits them into several views. The
 * restored view holds entries whose recovery status is one of the three recovered statuses. The
 * removed view holds entries with neither running nor saved state, and the window map holds
 * everything else. Two flags report whether any entry had a problem and whether any was
 * unrecoverable.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage.Deserialization
{
    public class StorableWindowsParsingResult
    {
        /// <summary>
        /// With no entries and null Data, all four dictionaries are empty and both flags are false.
        /// </summary>
        public StorableWindowsParsingResult() : this(Enumerable.Empty<StorableWindowsParsingResultEntry>(), null)
        {
        }

        public StorableWindowsParsingResult(
            IEnumerable<StorableWindowsParsingResultEntry> entries,
            JObject data)
        {
            Data = data;
            // Every entry needs a non-null WindowId. Two entries sharing an id with different
            // entry objects make this throw.
            Entries = entries.ToImmutableDictionary(e => e.WindowId);
            RestoredWindowEntries = Entries.Values
                .Where(e => _recoveredStatuses.Contains(e.Recovery))
                .ToImmutableDictionary(e => e.WindowId);
            // An entry whose Window is null also counts as removed, because both null-conditional
            // reads then yield null.
            RemovedWindowEntries = Entries.Values
                .Where(e => e.Window?.Running == null && e.Window?.Saved == null)
                .ToImmutableDictionary(e => e.WindowId);
            // Windows keeps only the non-removed entries, so each value here is a window with
            // Running or Saved set. For example, ids A (running set), B (both null) and C (saved
            // only) give Windows {A, C} and RemovedWindowEntries {B}.
            Windows = Entries.Values
                .Where(e => !RemovedWindowEntries.ContainsKey(e.WindowId))
                .ToImmutableDictionary(e => e.WindowId, e => e.Window);
            // HasErrors is true even when every problem was recovered; HasUnrecoverableErrors is
            // the narrower check.
            HasErrors = Entries.Values.Any(entry => entry.Problem != LayoutProblem.None);
            HasUnrecoverableErrors = Entries.Values
                .Any(entry => entry.Recovery == StorableWindowsRecoveryStatus.Unrecoverable);
        }

        public JObject Data { get; }

        public IDictionary<string, StorableWindowsParsingResultEntry> Entries { get; }

        public IDictionary<string, StorableWindowsParsingResultEntry> RestoredWindowEntries { get; }

        public IDictionary<string, StorableWindowsParsingResultEntry> RemovedWindowEntries { get; }

        public IDictionary<string, StorableWindow> Windows { get; }

        public bool HasErrors { get; }

        public bool HasUnrecoverableErrors { get; }

        /// <summary>
        /// Only these statuses place an entry in RestoredWindowEntries.
        /// </summary>
        private static readonly StorableWindowsRecoveryStatus[] _recoveredStatuses = new[]
        {
            StorableWindowsRecoveryStatus.RecoveredSavedFromRunning,
            StorableWindowsRecoveryStatus.RecoveredRunningFromSaved,
            StorableWindowsRecoveryStatus.RecoveredByReread
        };
    }
}
