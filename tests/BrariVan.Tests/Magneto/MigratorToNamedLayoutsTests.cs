/*
 * Checks, against an in-memory store, that the layout migration names every layout that holds
 * windows, deletes the empty ones, records the toolbar version it ran for, and does nothing on a
 * second run. The test's Store implements the migration repository over a few collections. Layouts
 * is what the migrator reads, while Deleted, Names and AppliedVersion record what it writes.
 * IsMigrationRequired reads AppliedVersion, so the SetMigrationApplied call from the first run is
 * what makes the second run skip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration;
using Newtonsoft.Json;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    // The move from per-machine and roaming layouts to named layouts, over a layout store kept by
    // the test.
    public class MigratorToNamedLayoutsTests
    {
        [Fact]
        public async Task Layouts_with_windows_are_named_empty_ones_removed_and_the_migration_runs_once()
        {
            // The three layouts cover the cases: the roaming id with one window, a machine id with
            // two windows, and a machine id with none, which is the one expected to be deleted.
            var store = new Store
            {
                Layouts =
                {
                    ["Roaming"] = new[] { "w1" },
                    ["MACHINE-1"] = new[] { "w2", "w3" },
                    ["MACHINE-2"] = new string[0]
                }
            };
            var migrator = new MigratorToNamedLayouts(store, new ToolbarVersion("1.2.3.4"));

            await migrator.MigrateLayoutStorage();

            Assert.Equal(new[] { "MACHINE-2" }, store.Deleted);
            // The roaming layout is expected to get a display name that differs from its id, while
            // a machine layout keeps its id as its name.
            Assert.Equal("Roaming Layout", store.Names["Roaming"]);
            Assert.Equal("MACHINE-1", store.Names["MACHINE-1"]);
            // Only two names: the deleted empty layout gets none.
            Assert.Equal(2, store.Names.Count);
            Assert.Equal("1.2.3.4", store.AppliedVersion);

            // Names is cleared so that any name written by the second run would show.
            // AppliedVersion is still set, so IsMigrationRequired now answers false.
            store.Names.Clear();
            await migrator.MigrateLayoutStorage();
            Assert.Empty(store.Names);
        }

        private sealed class ToolbarVersion : IToolbarVersionProvider
        {
            /// <summary>
            /// Only AssemblyVersion holds the given value; Version is derived from it, and the
            /// build never reports itself as a dev version.
            /// </summary>
            public ToolbarVersion(string version) { AssemblyVersion = new System.Version(version); }
            public string Version => AssemblyVersion.ToString();
            public bool IsDevVersion => false;
            public System.Version AssemblyVersion { get; }
        }

        private sealed class Store : ILayoutMigrationRepository
        {
            public Dictionary<string, string[]> Layouts { get; } = new Dictionary<string, string[]>();
            public List<string> Deleted { get; } = new List<string>();
            public Dictionary<string, string> Names { get; } = new Dictionary<string, string>();
            public string AppliedVersion { get; private set; }

            /// <summary>
            /// Both lookups index Layouts directly, so an id the test did not add throws
            /// KeyNotFoundException.
            /// </summary>
            public Task<bool> IsEmptyLayout(string layoutId) => Task.FromResult(Layouts[layoutId].Length == 0);
            public Task<string[]> GetLayoutWindowIds(string layoutId) => Task.FromResult(Layouts[layoutId]);
            /// <summary>
            /// No layout has an update date.
            /// </summary>
            public Task<DateTime?> GetLayoutUpdateDate(string layoutId) => Task.FromResult<DateTime?>(null);
            /// <summary>
            /// A null AppliedVersion is the unapplied state; migration is required until
            /// SetMigrationApplied stores a version.
            /// </summary>
            public Task<bool> IsMigrationRequired() => Task.FromResult(AppliedVersion == null);
            public Task SetMigrationApplied(string toolbarVersion) { AppliedVersion = toolbarVersion; return Task.CompletedTask; }
            public Task<bool> IsRoamingLayout() => Task.FromResult(true);
            /// <summary>
            /// The dump is the layouts as JSON, each id mapped to an object with its window ids
            /// under Windows, e.g. {"Roaming":{"Windows":["w1"]},...}.
            /// </summary>
            public Task<string> GetFullLayoutDump() => Task.FromResult(JsonConvert.SerializeObject(Layouts.ToDictionary(l => l.Key, l => new { Windows = l.Value })));
            public Task DeleteLayouts(IEnumerable<string> layoutIds) { Deleted.AddRange(layoutIds); return Task.CompletedTask; }
            /// <summary>
            /// Names are merged by key, so a later call overwrites a name rather than adding a
            /// duplicate.
            /// </summary>
            public Task SetLayoutNames(Dictionary<string, string> layoutNames) { foreach (var n in layoutNames) Names[n.Key] = n.Value; return Task.CompletedTask; }
        }
    }
}
