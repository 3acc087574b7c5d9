/*
 * Tests preference storage built by PreferenceProviderBuilder. A test module registers an
 * in-memory preference service, a JSON text serializer and the identifier "toolbar" under keyed
 * prerequisites, and wires the builder to those three keys. A PreferenceStoragePrerequisite then
 * resolves an IPreferenceStorage. The storage saves serialized text through the service under a
 * path made from the key's levels, prefixed by the application identifier unless the key is
 * public. It then tells subscribers the value, so the int 4 is saved as "4" and a string as quoted
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Preferences.Contracts;
using Newtonsoft.Json;
using Xunit;

namespace BrariVan.Tests.GarlaTro
{
    public class PreferenceStorageTests
    {
        // The toolbar's preference service keeps preferences in the toolbar process; here they stay in memory.
        private sealed class MemoryPreferenceService : IPreferenceService
        {
            /// <summary>
            /// Saved is public so tests can seed it and read the paths the storage wrote to; each
            /// service call locks the dictionary itself.
            /// </summary>
            public readonly Dictionary<string, string> Saved = new Dictionary<string, string>();

            public Task<string> LoadPreferenceAsync(string key)
            {
                // A missing key yields null, which the storage reports as no value, as the first
                // assertion of the write test expects.
                lock (Saved) return Task.FromResult(Saved.TryGetValue(key, out var data) ? data : null);
            }

            public Task SavePreferenceAsync(string key, string data)
            {
                lock (Saved) Saved[key] = data;
                // The save finishes at once, so any waiting the test does is for the storage's own
                // work.
                return Task.FromResult(0);
            }
        }

        private sealed class JsonTextSerializer : ISerializer
        {
            public string SerializeToString<T>(T instance) => JsonConvert.SerializeObject(instance);

            /// <summary>
            /// Reading the seeded text "\"dark\"" gives the string dark; reading "4" gives the int
            /// 4.
            /// </summary>
            public T DeserializeFromString<T>(string value) => JsonConvert.DeserializeObject<T>(value);
        }

        // Registers the preference provider the way the toolbar's preferences module does.
        private sealed class PreferencesModule : BaseRegistrationMetadataProvider
        {
            public static readonly KeyedPrerequisite<string, IPreferenceService> Service = new KeyedPrerequisite<string, IPreferenceService>("service");
            public static readonly KeyedPrerequisite<string, ISerializer> Serializer = new KeyedPrerequisite<string, ISerializer>("serializer");
            public static readonly KeyedPrerequisite<string, string> Application = new KeyedPrerequisite<string, string>("application");

            private readonly IPreferenceService _service;

            public PreferencesModule(IPreferenceService service)
            {
                _service = service;
            }

            protected override void Initialize()
            {
                // Each registration answers a keyed prerequisite, so the builder finds its parts
                // by key; the identifier is a plain string, which its type alone could not single
                // out.
                RegisterSingleton(() => _service).Handles(Service);
                RegisterSingleton<ISerializer>(() => new JsonTextSerializer()).Handles(Serializer);
                // This identifier becomes the first path segment of non-public preferences, e.g.
                // layout/columns is saved as toolbar/layout/columns.
                RegisterSingleton(() => "toolbar").Handles(Application);
                RegisterBuilder(new PreferenceProviderBuilder()
                    .WithPreferenceService(Service)
                    .WithSerializer(Serializer)
                    .WithApplicationIdentifier(Application));
            }
        }

        [Fact]
        public void A_preference_written_through_its_storage_is_saved_and_read_back()
        {
            var service = new MemoryPreferenceService();
            var repository = ApplicationStartTests.Start(new ApplicationStartTests.RecordingStrategy(), null, new PreferencesModule(service));
            PreferenceKey key = new PreferenceKeyBuilder().AddLevel("layout").AddKey("columns").Build();

            IPreferenceStorage<int> storage = repository.GetValue(new PreferenceStoragePrerequisite<int>(key));
            // Nothing has been saved yet, so the stored value has no value.
            Assert.False(storage.GetValueAsync().Result.HasValue);

            var seen = new List<int>();
            // Disposing the subscription ends it at the using block's close; an empty preference
            // would be recorded as -1, and the list is locked because Contains reads it from the
            // polling loop.
            using (storage.Subscribe(preference => { lock (seen) seen.Add(preference.GetValueOrDefault(-1)); }))
            {
                // The write is bounded to ten seconds so a save that never completes fails the
                // test instead of hanging it.
                Assert.True(storage.WriteAsync(4).Wait(TimeSpan.FromSeconds(10)));

                // Subscribers hear of the write after it is saved, with the value read back.
                for (int i = 0; i < 100 && !Contains(seen, 4); i++)
                {
                    // The poll waits at most 100 × 50 ms = 5 seconds for the notification carrying
                    // 4 before the assertions run.
                    System.Threading.Thread.Sleep(50);
                }
            }

            // The int 4 was serialized to the JSON text "4" and stored under the
            // application-prefixed path.
            Assert.Equal("4", service.Saved["toolbar/layout/columns"]);
            Assert.Equal(4, storage.GetValueAsync().Result.Value);
            // A plain PreferencePrerequisite reads the same saved value without going through the
            // storage.
            Assert.Equal(4, repository.GetValue(new PreferencePrerequisite<int>(key)).Value);
            Assert.True(Contains(seen, 4));
        }

        [Fact]
        public void A_public_preference_is_shared_between_applications()
        {
            var service = new MemoryPreferenceService();
            // The seeded entry has no application prefix and holds quoted JSON text.
            service.Saved["ui/theme"] = "\"dark\"";
            var repository = ApplicationStartTests.Start(new ApplicationStartTests.RecordingStrategy(), null, new PreferencesModule(service));
            // AsPublic leaves out the "toolbar" prefix, so this key reads ui/theme, the entry
            // seeded above.
            PreferenceKey key = new PreferenceKeyBuilder().AddLevel("ui").AddKey("theme").AsPublic().Build();

            Assert.Equal("dark", repository.GetValue(new PreferenceStoragePrerequisite<string>(key)).GetValueAsync().Result.Value);
        }

        private static bool Contains(List<int> seen, int value)
        {
            // Takes the same lock as the subscriber callback, so reading the list never overlaps
            // an Add.
            lock (seen) return seen.Contains(value);
        }
    }
}
