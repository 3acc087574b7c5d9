// Per-window layout storage (093): layouts and the windows they list, kept by the toolbar's layout
// manager under PerWindow/{layoutId}, over the real preferences cache, merger and update builder.
// The preferences service and the cache files on disk are the test's. The windows' own layouts
// (WindowDto) need WPF's WindowState, which Mono lacks, so what is stored per window is followed
// through the layout's window list here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.DataAccess.Http.Serialization;
using BrariVan.Toolbar.DataAccess.Http.UserPreferencesService;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.LayoutService;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    public class PerWindowLayoutStorageTests
    {
        private readonly Service _service = new Service { State = new JObject() };

        [Fact]
        public async Task The_windows_saved_in_a_layout_are_read_back_on_the_next_start()
        {
            var layouts = await StartRepository();
            var windows = new[] { UiKey.Create("w1"), UiKey.Create("w2") };

            await layouts.UpdateSavedLayout(windows);
            await _manager.TrySynchronizeWithServer();

            var nextStart = await StartRepository();
            var current = await nextStart.LoadCurrentLayout();
            Assert.Equal(UiKey.Create("Roaming"), current.Id);
            Assert.Equal(windows, current.WindowKeys.ToArray());
            Assert.Equal(new[] { "w1", "w2" }, await nextStart.GetSavedLayoutWindowsIds(current.Id));
        }

        [Fact]
        public async Task A_new_layout_keeps_its_name_when_its_windows_are_saved()
        {
            var layouts = await StartRepository();
            await layouts.CreateLayout(UiKey.Create("L2"), "Trading");
            // Roaming was made current at start, maybe within the same clock tick: date its use back so L2 is the latest.
            await _manager.WriteValueAsync($"LayoutHistoryPerMachine/{Environment.MachineName}/Roaming", DateTime.UtcNow.AddMinutes(-1));
            await layouts.SetCurrentLayout(UiKey.Create("L2"));

            await layouts.UpdateSavedLayout(new[] { UiKey.Create("w9") });

            var read = await layouts.LoadLayout(UiKey.Create("L2"));
            Assert.Equal("Trading", read.Name);
            Assert.Equal(new[] { UiKey.Create("w9") }, read.WindowKeys.ToArray());
        }

        [Fact]
        public async Task Switching_the_current_layout_stamps_the_new_layout_as_opened_not_the_one_left()
        {
            var layouts = await StartRepository();
            await layouts.CreateLayout(UiKey.Create("L2"), "Trading");
            await _manager.WriteValueAsync($"LayoutHistoryPerMachine/{Environment.MachineName}/Roaming", DateTime.UtcNow.AddMinutes(-1));
            var roamingOpenedOn = (await layouts.LoadLayout(UiKey.Create("Roaming"))).OpenedOn;

            await layouts.SetCurrentLayout(UiKey.Create("L2"));

            Assert.NotEqual(default(DateTime), (await layouts.LoadLayout(UiKey.Create("L2"))).OpenedOn);
            Assert.Equal(roamingOpenedOn, (await layouts.LoadLayout(UiKey.Create("Roaming"))).OpenedOn);
        }

        [Fact]
        public async Task With_no_layout_set_only_the_placeholder_layout_is_given_and_nothing_is_written()
        {
            var layouts = await StartRepository("/NoLayout");
            var writesAtStart = _service.Saved.Count;

            await layouts.UpdateSavedLayout(new[] { UiKey.Create("w1") });
            await _manager.TrySynchronizeWithServer();

            Assert.Equal("Empty", (await layouts.LoadAllLayouts()).Single().Name);
            Assert.Empty(await layouts.GetSavedLayoutWindowsIds(UiKey.Create("Roaming")));
            Assert.Equal(writesAtStart, _service.Saved.Count);
        }

        [Fact]
        public async Task Names_written_by_the_migration_are_the_names_the_layouts_are_read_with()
        {
            var layouts = await StartRepository();
            var migration = new LayoutMigrationRepository(_manager, new NoLayoutFlagProvider(new CommandLineArguments(new string[0])));

            Assert.True(await migration.IsMigrationRequired());
            await migration.SetLayoutNames(new Dictionary<string, string> { { "Roaming", "Desk" } });
            await migration.SetMigrationApplied("1.0");

            Assert.Equal("Desk", (await layouts.LoadLayout(UiKey.Create("Roaming"))).Name);
            Assert.False(await migration.IsMigrationRequired());
        }

        [Fact]
        public void A_current_layout_id_naming_no_layout_gets_an_empty_layout_of_that_name()
        {
            var provider = new LayoutProvider();

            provider.Initialize(new[] { new LayoutDto(UiKey.Create("A"), "A") },
                UiKey.Create("Gone"));

            var current = provider.GetCurrentLayout();
            Assert.Equal("Gone", current.Name);
            Assert.Empty(current.WindowKeys);
            Assert.Equal(2, provider.GetAllLayouts().Length);
        }

        private LayoutManager _manager;

        private async Task<LayoutRepository> StartRepository(params string[] args)
        {
            var builder = new PreferenceUpdateBuilder();
            var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            LayoutManager manager = null;
            manager = new LayoutManager(new PreferencesCacheFactory(() => new JObjectMerger(null), builder), builder, new DateTimeService(), null,
                new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly), new Disk(), _service,
                new AppKeyMappingsValidator(new Lazy<ILayoutManager>(() => manager)), null);
            Assert.True(await manager.TryInit());
            _manager = manager;

            var arguments = new CommandLineArguments(args);
            var repository = new LayoutRepository(manager, new NoLayoutFlagProvider(arguments), new LayoutProvider(), new SystemEnvironment(arguments));
            await repository.Initialize();
            await manager.TrySynchronizeWithServer();
            return repository;
        }

        private sealed class Disk : IPreferencesCacheRepositoryFactory, IPreferencesCacheRepository
        {
            public IPreferencesCacheRepository Create(Func<string, string, string> getCacheFilePath, Func<string, string, string> getPreferenceArchiveFilePath,
                Func<string, string> getUpdatesFilePath) => this;

            public Task<IPreferencesDiff> LoadFromLocalStorage() => Task.FromResult<IPreferencesDiff>(null);
            public Task SaveSnapshotToLocalStorage(JToken objectToSave, DateTimeOffset? timestamp, string entityTag, string suffix = null, bool dropToArchiveDir = false) => Task.CompletedTask;
            public Task<IPreferenceUpdate[]> LoadUpdatesFromStorageSafe() => Task.FromResult(new IPreferenceUpdate[0]);
            public Task SaveUpdateToStorage(IPreferenceUpdate[] updates) => Task.CompletedTask;
        }

        // Answers from its state: a load returns it, a save applies the update to it.
        private sealed class Service : IPreferencesServiceClientFactory, IUserPreferencesServiceClient, IPreferencesDiff, ISaveOperationResult
        {
            public JObject State;
            public readonly List<IPreferenceUpdate> Saved = new List<IPreferenceUpdate>();

            public IUserPreferencesServiceClient Create(string additionalPath, string clientName) => this;

            public Task<IPreferencesDiff> LoadData(bool skipServerCache) => Task.FromResult<IPreferencesDiff>(this);

            public Task<IPreferencesDiff> LoadDataDiff(DateTimeOffset? timestamp, string entityTag) => LoadData(false);

            public Task<ISaveOperationResult> SaveData(IPreferenceUpdate update, DateTimeOffset? cacheTimestamp, string entityTag)
            {
                Saved.Add(update);
                new JObjectMerger(null).ApplyUpdate(State, update);
                return Task.FromResult<ISaveOperationResult>(this);
            }

            public void SetPolicies(PreferencesPoliciesDto policies) { }

            public JObject Data => (JObject)State.DeepClone();
            public DateTimeOffset? Timestamp => null;
            public string EntityTag => null;
            public SaveOperationStatus Status => SaveOperationStatus.Success;
        }
    }
}
