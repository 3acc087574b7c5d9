/*
 * Tests how MisEventAggregator and MisEventAggregatorManager group calls and book them through
 * IHostSynapseClient.BookMisEvent. Calls with the same request type, endpoints and result fold
 * into one record that carries a count and an average duration. A record is booked when the
 * threshold count is reached, when the timeout passes, or on Flush. BookingClient collects each
 * booking in a blocking collection, so a test can wait up to Wait for batches booked on a
 * background path. MapProvider supplies a single empty application map, and every other
 * collaborator member throws if it is used.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Metadata;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Synapse.Host;
using BrariVan.Toolbar.Synapse.Host.Analytics;
using BrariVan.Toolbar.Synapse.Host.Configuration;
using IApplicationMap = BrariVan.Toolbar.Synapse.Host.Configuration.IApplicationMap;
using Xunit;

namespace BrariVan.Tests.Host
{
    public class MisEventAggregatorTests
    {
        /// <summary>
        /// Upper bound on how long a test blocks for a booking that is produced asynchronously.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private static readonly IActionReference Echo = new ActionReference("Demo.Apps", new NameReference("Echo", 1));
        /// <summary>
        /// The trailing 3 and 4 are instance numbers, and no asserted key includes them; the Host's
        /// name version 2 is what appears later as int_trg_version.
        /// </summary>
        private static readonly IApplicationInstanceReference Caller = new ApplicationInstanceReference(new ApplicationReference("Demo.Apps", new NameReference("Caller", 1)), 3);
        private static readonly IApplicationInstanceReference Host = new ApplicationInstanceReference(new ApplicationReference("Demo.Apps", new NameReference("Host", 2)), 4);

        /// <summary>
        /// xUnit builds a new test-class instance for each test, so each test starts with an empty
        /// Booked collection.
        /// </summary>
        private readonly BookingClient _client = new BookingClient();

        /// <summary>
        /// Builds an aggregator over the shared client with the given count threshold and time
        /// window; the tests choose one limit that will trip and set the other to an hour so it
        /// never does.
        /// </summary>
        private MisEventAggregator Create(int threshold, TimeSpan timeout)
        {
            return new MisEventAggregator(_client, new MisEventAggregatorHelper(new MapProvider()), new BufferFlushSettings(threshold, timeout));
        }

        /// <summary>
        /// Reports one Echo action call from Caller to Host; only the result and the duration
        /// change between calls, so equal results fall into the same group.
        /// </summary>
        private static void Call(MisEventAggregator aggregator, RequestExecutionResult result, int milliseconds)
        {
            aggregator.OnNext(RequestType.ActionInvoked, Echo, Caller, "a", Host, "b", result, TimeSpan.FromMilliseconds(milliseconds));
        }

        [Fact]
        public async Task Flush_books_one_record_per_call_kind_with_its_count_and_average_duration()
        {
            // With a threshold of 100 and an hour-long timeout, nothing is booked until Flush.
            var aggregator = Create(100, TimeSpan.FromHours(1));
            try
            {
                Call(aggregator, RequestExecutionResult.Success, 10);
                Call(aggregator, RequestExecutionResult.Success, 21);
                Call(aggregator, RequestExecutionResult.Fail, 5);

                await aggregator.Flush();

                var booked = _client.Booked.ToArray();
                // The two Success calls form one group and the Fail call forms another, which
                // gives two records.
                Assert.Equal(2, booked.Length);
                Assert.All(booked, b => Assert.Equal("synapse-action-invoked", b.Item1));
                var success = booked.Single(b => b.Item2["res"] == "Success").Item2;
                Assert.Equal("2", success["count"]);
                // (10 + 21) / 2 = 15.5, and the record holds "15", so the fractional part of the
                // average is dropped rather than rounded up.
                Assert.Equal("15", success["duration"]);
                // The action and source keys join the reference's namespace and name with a dot.
                Assert.Equal("Demo.Apps.Echo", success["action"]);
                Assert.Equal("Demo.Apps.Caller", success["int_src"]);
                Assert.Equal("2", success["int_trg_version"]);
                var failure = booked.Single(b => b.Item2["res"] == "Fail").Item2;
                Assert.Equal("1", failure["count"]);
                Assert.Equal("5", failure["duration"]);
            }
            finally
            {
                aggregator.Dispose();
            }
        }

        [Fact]
        public void A_batch_is_booked_without_a_flush_when_the_threshold_or_the_timeout_is_reached()
        {
            // A threshold of 2 means the second call completes the batch without a flush.
            var byCount = Create(2, TimeSpan.FromHours(1));
            try
            {
                Call(byCount, RequestExecutionResult.Success, 10);
                Call(byCount, RequestExecutionResult.Success, 30);

                Assert.True(_client.Booked.TryTake(out var batch, Wait));
                Assert.Equal("2", batch.Item2["count"]);
                // (10 + 30) / 2 = 20.
                Assert.Equal("20", batch.Item2["duration"]);
            }
            finally
            {
                byCount.Dispose();
            }

            // A 200 ms window with a threshold of 100, so only the timeout can book the single
            // call.
            var byTime = Create(100, TimeSpan.FromMilliseconds(200));
            try
            {
                Call(byTime, RequestExecutionResult.Success, 7);

                Assert.True(_client.Booked.TryTake(out var batch, Wait));
                Assert.Equal("1", batch.Item2["count"]);
            }
            finally
            {
                byTime.Dispose();
            }
        }

        [Fact]
        public async Task New_flush_settings_take_effect_and_lose_no_pending_call()
        {
            var aggregator = Create(100, TimeSpan.FromHours(1));
            try
            {
                Call(aggregator, RequestExecutionResult.Success, 10);

                // The call made under the old settings is still pending here; switching to a
                // threshold of 1 must book it rather than drop it.
                await aggregator.ChangeFlushSettings(new BufferFlushSettings(1, TimeSpan.FromHours(1)));

                Assert.True(_client.Booked.TryTake(out var pending, Wait));
                Assert.Equal("1", pending.Item2["count"]);
                // This call goes through the new threshold of 1 and is booked on its own, which
                // shows the new settings are in force.
                Call(aggregator, RequestExecutionResult.Success, 40);
                Assert.True(_client.Booked.TryTake(out var next, Wait));
                Assert.Equal("40", next.Item2["duration"]);
                Assert.Equal(new BufferFlushSettings(1, TimeSpan.FromHours(1)), aggregator.FlushSettings);
            }
            finally
            {
                aggregator.Dispose();
            }
        }

        [Fact]
        public async Task The_manager_books_calls_between_toolbar_services_and_other_calls_by_their_own_settings()
        {
            var toolbar = new ApplicationInstanceReference(new ApplicationReference("BrariVan", new NameReference("Toolbar", 1)), 1);
            var browser = new ApplicationInstanceReference(new ApplicationReference("BrariVan.Toolbar", new NameReference("Browser", 1)), 2);
            // The preferences JSON sets the threshold to 1 only for external calls; the
            // toolbar-to-browser call later in this test keeps its own, larger settings.
            _client.Preferences = "{\"ExternalAggregationThreshold\": 1}";
            // The manager reads its settings from LoadFromPreferences and picks an aggregator
            // based on whether both ends of a call are toolbar services.
            using (var manager = new MisEventAggregatorManager(_client, new MapProvider()))
            {
                manager.OnNext(RequestType.ActionInvoked, Echo, Caller, "a", Host, "b", RequestExecutionResult.Success, TimeSpan.FromMilliseconds(3));
                Assert.True(_client.Booked.TryTake(out var external, Wait));
                Assert.Equal("Demo.Apps.Caller", external.Item2["int_src"]);

                manager.OnNext(RequestType.ActionInvoked, Echo, toolbar, "a", browser, "b", RequestExecutionResult.Success, TimeSpan.FromMilliseconds(3));
                // The internal call is not booked within 300 ms, which shows it did not go through
                // the external threshold of 1.
                Assert.False(_client.Booked.TryTake(out _, TimeSpan.FromMilliseconds(300)));
                await manager.Flush();
                Assert.True(_client.Booked.TryTake(out var internalCall, Wait));
                // Both toolbar-side endpoints are reported under the same app key in the internal
                // record.
                Assert.Equal("TBNG", internalCall.Item2["int_src_app_key"]);
                Assert.Equal("TBNG", internalCall.Item2["int_trg_app_key"]);
            }
        }

        [Fact]
        public async Task Calls_are_not_booked_while_the_preferences_disable_analytics()
        {
            // IsEnabled false turns booking off even though the threshold alone would book each
            // call at once.
            _client.Preferences = "{\"IsEnabled\": false, \"ExternalAggregationThreshold\": 1}";
            using (var manager = new MisEventAggregatorManager(_client, new MapProvider()))
            {
                manager.OnNext(RequestType.ActionInvoked, Echo, Caller, "a", Host, "b", RequestExecutionResult.Success, TimeSpan.FromMilliseconds(3));
                await manager.Flush();

                Assert.Empty(_client.Booked);
            }
        }

        [Fact]
        public async Task A_flush_while_the_preferences_are_still_loading_waits_for_them()
        {
            // Keeps LoadFromPreferences pending until the test completes it, so the manager starts
            // without its settings.
            var loading = new TaskCompletionSource<string>();
            _client.PreferencesLoading = loading.Task;
            using (var manager = new MisEventAggregatorManager(_client, new MapProvider()))
            {
                var flushing = Task.Run(() => manager.Flush());
                // Gives the flush time to reach the pending preferences before they arrive; if
                // Flush failed or hung instead of waiting, awaiting flushing would throw or never
                // complete.
                await Task.Delay(300);
                loading.SetResult("{}");

                await flushing;
            }
        }

        /// <summary>
        /// Records each booking and throws NotSupportedException from every member the aggregators
        /// should not call, so any unexpected use fails the test.
        /// </summary>
        private sealed class BookingClient : IHostSynapseClient
        {
            /// <summary>
            /// BlockingCollection lets TryTake wait with a timeout for a booking made on another
            /// thread.
            /// </summary>
            public BlockingCollection<Tuple<string, IDictionary<string, string>>> Booked { get; } = new BlockingCollection<Tuple<string, IDictionary<string, string>>>();

            public Task BookMisEvent(string eventType, IDictionary<string, string> parameters)
            {
                Booked.Add(Tuple.Create(eventType, parameters));
                return Task.FromResult(0);
            }

            public Task<string[]> GetAvailableApplications() => throw new NotSupportedException();
            public Task<bool> IsApplicationRunning(IsApplicationRunningRequestMessage1 message) => throw new NotSupportedException();
            public Task<ApplicationLaunchResponseMessage2> StartApplication(ApplicationLaunchRequestMessage2 message) => throw new NotSupportedException();
            public Task<ApplicationLaunchResponseMessage2> StartPlexusApplication(ApplicationLaunchRequestMessage2 message) => throw new NotSupportedException();
            public Task<bool> TrySendMultiMachineMessage(string currentBrokerId, string remoteBrokerId, byte[] data) => throw new NotSupportedException();
            public string Preferences { get; set; }
            public Task<string> PreferencesLoading { get; set; }

            /// <summary>
            /// The key is ignored; a pending PreferencesLoading task takes precedence over the
            /// fixed Preferences string.
            /// </summary>
            public Task<string> LoadFromPreferences(string key) => PreferencesLoading ?? Task.FromResult(Preferences);
            public Task SaveToPreferences(string key, string value) => throw new NotSupportedException();
        }

        private sealed class MapProvider : IInteropConfigurationProvider
        {
            /// <summary>
            /// Emits one empty application map and completes; that map is all the aggregation
            /// helper needs here.
            /// </summary>
            public IObservable<IApplicationMap> ApplicationMapSource => Observable.Return<IApplicationMap>(new ApplicationMap());
            public IMetadataSetProvider MetadataSetSource => throw new NotSupportedException();
            public IObservable<IIntentsMap> IntentsMapSource => throw new NotSupportedException();
            public void Dispose() { }
        }
    }
}
