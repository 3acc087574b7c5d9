/*
 * Drives PreferencesManager through a load, a read, a local write and a synchronization, then
 * through a refused write, a save the service turns down, and a start with no data. Each test
 * makes one manager over the class's Disk and Service. A Set is first handed to Disk as a batch of
 * pending updates, and TrySynchronizeWithServer sends those to Service, which applies them to its
 * State. A status queued in Answers changes how Service answers the next save, and a null State
 * makes every load throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Http.Serialization;
using BrariVan.Toolbar.DataAccess.Http.UserPreferencesService;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    // The toolbar's preferences manager over the real cache, merger and update builder. The
    // preferences service and the cache files on disk are the test's.
    public class PreferencesManagerTests
    {
        /// <summary>
        /// xUnit creates these afresh for each test, so no state is shared between tests.
        /// </summary>
        private readonly Service _service = new Service();
        private readonly Disk _disk = new Disk();

        [Fact]
        public async Task Preferences_load_from_the_service_and_a_change_is_kept_on_disk_and_sent_back()
        {
            // State must be set before TryInit, since that load reads it.
            _service.State = JObject.Parse("{ 'Toolbar': { 'Theme': 'dark' } }");
            var manager = CreateManager();
            var updates = new List<PreferenceUpdateDto>();
            manager.PreferenceUpdated += updates.Add;

            Assert.True(await manager.TryInit());
            Assert.Equal("dark", await manager.GetValueAsync<string>("Toolbar/Theme"));
            // A missing key gives back the supplied default, 7.
            Assert.Equal(7, await manager.GetValueAsync("Toolbar/Missing", 7));

            // The value is JSON text, so the quoted "\"light\"" is the string light.
            // raiseEventOnChange makes PreferenceUpdated fire exactly once for the key.
            await manager.Set("Toolbar/Theme", "\"light\"", raiseEventOnChange: true);
            Assert.Equal("light", await manager.GetValueAsync<string>("Toolbar/Theme"));
            Assert.Equal("Toolbar/Theme", updates.Single().Key);
            // Before any synchronization, the change already sits in the batch of pending updates
            // handed to Disk.
            Assert.Equal("Toolbar/Theme", _disk.Updates.Single().Key);

            Assert.True(await manager.TrySynchronizeWithServer());
            // The update that reaches the service carries the raw JSON text, quotes included.
            Assert.Equal("\"light\"", _service.Saved.Single().Data);
            // After a successful synchronization, Disk was last handed an empty batch.
            Assert.Empty(_disk.Updates);
        }

        [Fact]
        public async Task A_write_under_the_layout_path_is_refused_and_not_kept()
        {
            _service.State = new JObject();
            var manager = CreateManager();
            var errors = new List<string>();
            manager.OnValidationError += errors.Add;
            await manager.TryInit();

            // A path under /Toolbar/Magneto/Layout raises exactly one validation error, and no
            // pending update reaches Disk.
            await manager.Set("/Toolbar/Magneto/Layout/Window", "{ 'a': 1 }");

            Assert.Single(errors);
            Assert.Empty(_disk.Updates);
        }

        [Fact]
        public async Task An_update_the_service_answers_with_a_newer_state_is_sent_again_on_top_of_it()
        {
            _service.State = JObject.Parse("{ 'A': 1 }");
            var manager = CreateManager();
            await manager.TryInit();
            // With RetryCount 1 the test expects exactly one resend: two saves in all.
            manager.SetClientPolicies(new PreferencesPoliciesDto { RetryCount = 1 });
            await manager.Set("B", "2");

            // The service's state moves to A: 5, and its first save is answered
            // SynchronizationRequired, so B is not applied that time.
            _service.State = JObject.Parse("{ 'A': 5 }");
            _service.Answers.Enqueue(SaveOperationStatus.SynchronizationRequired);
            Assert.True(await manager.TrySynchronizeWithServer());

            // Two saves, A read as 5 and B as 2 show that the manager took the service's newer
            // state and sent B again on top of it.
            Assert.Equal(2, _service.Saved.Count);
            Assert.Equal(5, await manager.GetValueAsync<int>("A"));
            Assert.Equal(2, await manager.GetValueAsync<int>("B"));
        }

        [Fact]
        public async Task Without_the_service_and_without_a_copy_on_disk_preferences_are_unavailable()
        {
            // State is never set here, so LoadData throws, and Disk has no snapshot to fall back
            // on.
            var manager = CreateManager();

            Assert.False(await manager.TryInit());
            Assert.False(manager.IsAvailable);
            // Get throws InvalidOperationException while the manager is unavailable.
            await Assert.ThrowsAsync<InvalidOperationException>(() => manager.Get("A"));
        }

        private PreferencesManager CreateManager()
        {
            var builder = new PreferenceUpdateBuilder();
            var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            // The same wiring as the layout tests use, without the layout repository and key
            // validator.
            return new PreferencesManager(new PreferencesCacheFactory(() => new JObjectMerger(null), builder), builder, new DateTimeService(), null,
                new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly), _disk, _service, null);
        }

        private sealed class Disk : IPreferencesCacheRepositoryFactory, IPreferencesCacheRepository
        {
            /// <summary>
            /// Holds the last batch handed to SaveUpdateToStorage, replaced rather than appended
            /// each time. It stays null until the first save.
            /// </summary>
            public IPreferenceUpdate[] Updates;

            public IPreferencesCacheRepository Create(Func<string, string, string> getCacheFilePath, Func<string, string, string> getPreferenceArchiveFilePath,
                Func<string, string> getUpdatesFilePath) => this;

            public Task<IPreferencesDiff> LoadFromLocalStorage() => Task.FromResult<IPreferencesDiff>(null);
            public Task SaveSnapshotToLocalStorage(JToken objectToSave, DateTimeOffset? timestamp, string entityTag, string suffix = null, bool dropToArchiveDir = false) => Task.CompletedTask;
            public Task<IPreferenceUpdate[]> LoadUpdatesFromStorageSafe() => Task.FromResult(new IPreferenceUpdate[0]);

            public Task SaveUpdateToStorage(IPreferenceUpdate[] updates)
            {
                Updates = updates;
                return Task.CompletedTask;
            }
        }

        // Answers from its state: a load returns it, a save applies the update to it unless an
        // answer was queued for that save.
        private sealed class Service : IPreferencesServiceClientFactory, IUserPreferencesServiceClient, IPreferencesDiff, ISaveOperationResult
        {
            public JObject State;
            public readonly List<IPreferenceUpdate> Saved = new List<IPreferenceUpdate>();
            /// <summary>
            /// One status is taken for each save, and an empty queue means Success.
            /// </summary>
            public readonly Queue<SaveOperationStatus> Answers = new Queue<SaveOperationStatus>();

            public IUserPreferencesServiceClient Create(string additionalPath, string clientName) => this;

            /// <summary>
            /// A null State stands for no reachable service: the load throws TimeoutException.
            /// </summary>
            public Task<IPreferencesDiff> LoadData(bool skipServerCache) =>
                State == null ? throw new TimeoutException("no service") : Task.FromResult<IPreferencesDiff>(this);

            public Task<IPreferencesDiff> LoadDataDiff(DateTimeOffset? timestamp, string entityTag) => LoadData(false);

            public Task<ISaveOperationResult> SaveData(IPreferenceUpdate update, DateTimeOffset? cacheTimestamp, string entityTag)
            {
                Saved.Add(update);
                // Only a save answered with Success changes State, so a refused save leaves it as
                // it was.
                Status = Answers.Count > 0 ? Answers.Dequeue() : SaveOperationStatus.Success;
                if (Status == SaveOperationStatus.Success)
                {
                    new JObjectMerger(null).ApplyUpdate(State, update);
                }

                return Task.FromResult<ISaveOperationResult>(this);
            }

            public void SetPolicies(PreferencesPoliciesDto policies) { }

            public JObject Data => (JObject)State.DeepClone();
            public DateTimeOffset? Timestamp => null;
            public string EntityTag => null;
            /// <summary>
            /// The object is returned as its own save result, so Status tells the manager the
            /// answer to the save just made.
            /// </summary>
            public SaveOperationStatus Status { get; private set; }
        }
    }
}
