/*
 * Collects call events and books them in batches as "synapse-action-invoked" MIS events through
 * the host client. OnNext sends a call to the internal stream when both ends resolve to the "TBNG"
 * app key, and to the external stream otherwise. Each stream is buffered with its own threshold
 * and timeout, and the shared flush subject can force both to emit. SendAggregatedEvent turns each
 * batch into one booking per distinct call, carrying a count and an average duration. Each booking
 * task is chained into _lastTask under a lock so that Flush can await the bookings started so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Synapse.Host;
using BrariVan.Toolbar.Synapse.Host.Configuration;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Toolbar.Synapse.Host
{
    internal class MisEventAggregator : IMisEventAggregator, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<MisEventAggregator>();
        /// <summary>
        /// One OnNext on this subject is passed to both buffers, so a single Flush forces the
        /// internal and external batches out together.
        /// </summary>
        private readonly Subject<Unit> _flushEventsSubject = new Subject<Unit>();

        /// <summary>
        /// The inner tuple holds every field that identifies a call, and the duration sits outside
        /// it, so grouping on Item1 merges calls that differ only in elapsed time.
        /// </summary>
        private readonly Subject<Tuple<Tuple<RequestType, IActionReference, IApplicationInstanceReference, string, IApplicationInstanceReference, RequestExecutionResult, string>, TimeSpan>>
            _externalCallEventsSubject =
                new Subject<Tuple<Tuple<RequestType, IActionReference, IApplicationInstanceReference, string, IApplicationInstanceReference, RequestExecutionResult, string>, TimeSpan>>();

        private readonly Subject<Tuple<Tuple<RequestType, IActionReference, IApplicationInstanceReference, string, IApplicationInstanceReference, RequestExecutionResult, string>, TimeSpan>>
            _internalCallEventsSubject =
                new Subject<Tuple<Tuple<RequestType, IActionReference, IApplicationInstanceReference, string, IApplicationInstanceReference, RequestExecutionResult, string>, TimeSpan>>();

        /// <summary>
        /// Defaults used when the constructor gets null settings: internal calls use 2000 and four
        /// hours, external calls use 500 and fifteen minutes.
        /// </summary>
        private static readonly BufferFlushSettings InternalBufferFlushSettings = new BufferFlushSettings(2000, TimeSpan.FromHours(4));
        private static readonly BufferFlushSettings ExternalBufferFlushSettings = new BufferFlushSettings(500, TimeSpan.FromMinutes(15));

        /// <summary>
        /// Instance ids equal to the empty Guid's string form are reported the same way as missing
        /// ids.
        /// </summary>
        private static readonly string EmptyId = Guid.Empty.ToString();
        private readonly IHostSynapseClient _hostSynapseClient;
        private IDisposable _anchor;
        /// <summary>
        /// Starts as a completed task, so a Flush before any batch has something to await and the
        /// first WhenAll has a valid left operand.
        /// </summary>
        private Task _lastTask = TaskHelper.CompletedTask;
        private readonly object _lockObject = new object();
        /// <summary>
        /// Written from the provider's subscription and null until the first map arrives; while
        /// null, GetAppKey returns null for services that are not toolbar services.
        /// </summary>
        private IApplicationMap _applicationMap;

        public MisEventAggregator(IHostSynapseClient hostSynapseClient, IInteropConfigurationProvider interopConfigurationProvider,
            BufferFlushSettings internalCallsFlushSettings = null, BufferFlushSettings externalCallsFlushSettings = null)
            : this(hostSynapseClient, interopConfigurationProvider, Scheduler.Default, internalCallsFlushSettings, externalCallsFlushSettings)
        {
        }

        /// <summary>
        /// The scheduler is handed to both buffers along with their timeout settings.
        /// </summary>
        public MisEventAggregator(IHostSynapseClient hostSynapseClient, IInteropConfigurationProvider interopConfigurationProvider, IScheduler scheduler,
            BufferFlushSettings internalCallsFlushSettings = null, BufferFlushSettings externalCallsFlushSettings = null)
        {
            var externalBufferFlushSettings = externalCallsFlushSettings ?? ExternalBufferFlushSettings;
            var internalBufferFlushSettings = internalCallsFlushSettings ?? InternalBufferFlushSettings;

            _hostSynapseClient = hostSynapseClient;
            // Disposing the anchor ends both buffer subscriptions, stops tracking map updates and
            // disposes the flush subject.
            _anchor = new CompositeDisposable(
                _externalCallEventsSubject.BufferWithAutoFlush(scheduler, _flushEventsSubject, externalBufferFlushSettings.Timeout, externalBufferFlushSettings.Threshold,
                    flushSource => Log.Debug($"Flush external calls events forced by {flushSource}")).Subscribe(SendAggregatedEvent),
                _internalCallEventsSubject.BufferWithAutoFlush(scheduler, _flushEventsSubject, internalBufferFlushSettings.Timeout, internalBufferFlushSettings.Threshold,
                    flushSource => Log.Debug($"Flush internal calls events forced by {flushSource}")).Subscribe(SendAggregatedEvent),
                interopConfigurationProvider.ApplicationMapSource.Subscribe(map => _applicationMap = map),
                _flushEventsSubject);
        }

        private void SendAggregatedEvent(IList<Tuple<Tuple<RequestType, IActionReference, IApplicationInstanceReference, string, IApplicationInstanceReference,
                RequestExecutionResult, string>, TimeSpan>> tuples)
        {
            Log.Debug($"Register batch of events: {tuples.Count}");
            // Grouping relies on Tuple's structural equality over all seven key fields. For
            // example, three matching calls of 10, 20 and 30 ms become one event with count 3 and
            // duration 20.
            foreach (var aggregation in tuples.GroupBy(tuple => tuple.Item1))
            {
                var key = aggregation.Key;
                var requestType = key.Item1;
                var action = key.Item2;
                var source = key.Item3;
                var sourceAppInstanceId = key.Item4;
                var target = key.Item5;
                var result = key.Item6;
                var targetAppInstanceId = key.Item7;
                var listToAggregate = aggregation.ToList();
                var count = listToAggregate.Count;
                // The cast truncates, so an average of 10.6 ms is reported as 10.
                var averageDuration = (int)listToAggregate.Average(x => x.Item2.TotalMilliseconds);
                var parameters = new Dictionary<string, string>
                {
                    {"action_type", requestType.ToString()},
                    {"action", GetActionName(action)},
                    {"action_version", action.Name.Version.ToString()},
                    {"int_src", GetServiceName(source)},
                    {"int_src_version", source.Application.Name.Version.ToString()},
                    {"int_src_id", NormalizeId(sourceAppInstanceId)},
                    {"int_src_app_key", GetAppKey(source)},
                    {"int_trg", GetServiceName(target)},
                    {"int_trg_version", target.Application.Name.Version.ToString()},
                    {"int_trg_id", NormalizeId(targetAppInstanceId)},
                    {"int_trg_app_key", GetAppKey(target)},
                    {"res", result.ToString()},
                    {"count", count.ToString(CultureInfo.InvariantCulture)},
                    {"duration", averageDuration.ToString(CultureInfo.InvariantCulture)}
                };
                // The booking runs on the thread pool, so batch delivery does not wait for it, and
                // the wrapper logs failures under the given message.
                var bookingMisEventTask = TaskHelper.LogAndIgnoreExceptions(
                    TaskHelper.ScheduleOnThreadPool(() => _hostSynapseClient.BookMisEvent("synapse-action-invoked", parameters)),
                    Log,
                    "Exception happened during booking MIS event");

                // The lock is needed because batches can arrive on scheduler threads while Flush
                // reads _lastTask. Combining with WhenAll keeps every earlier booking inside the
                // awaited chain.
                lock (_lockObject)
                {
                    _lastTask = TaskHelper.WhenAll(_lastTask, bookingMisEventTask);
                }
            }
        }

        /// <summary>
        /// Toolbar services map to "TBNG" without needing the map. Other services are looked up by
        /// namespace, name and version.
        /// </summary>
        private string GetAppKey(IApplicationInstanceReference appInstanceRef)
        {
            if (WellKnownSynapseInteropKeys.ToolbarServices.Contains(GetServiceName(appInstanceRef)))
            {
                return "TBNG";
            }

            return _applicationMap?.GetAppKey(GetServiceName(appInstanceRef, true));
        }

        public void OnNext(RequestType requestType, IActionReference action, IApplicationInstanceReference source, string sourceAppInstanceId,
            IApplicationInstanceReference target, string targetAppInstanceId, RequestExecutionResult result, TimeSpan elapsedTime)
        {
            var tuple = new Tuple<Tuple<RequestType, IActionReference, IApplicationInstanceReference, string, IApplicationInstanceReference, RequestExecutionResult, string>,
                TimeSpan>(new Tuple<RequestType, IActionReference, IApplicationInstanceReference, string, IApplicationInstanceReference, RequestExecutionResult, string>(requestType,
                action, source, sourceAppInstanceId, target, result, targetAppInstanceId), elapsedTime);

            Log.TraceFormat("New MIS event: {0}", tuple);

            // The app key is resolved for each event. Before a map arrives, non-toolbar ends give
            // null, so only calls between two toolbar services count as internal.
            if (GetAppKey(source) == "TBNG" && GetAppKey(target) == "TBNG")
            {
                _internalCallEventsSubject.OnNext(tuple);
            }
            else
            {
                _externalCallEventsSubject.OnNext(tuple);
            }
        }

        /// <summary>
        /// With namespace "A", name "B" and version 1.2, this returns "A.B", or "A.B.1.2" when
        /// withVersion is true.
        /// </summary>
        private static string GetServiceName(IApplicationInstanceReference source, bool withVersion = false) => source.Application.Namespace + "." + source.Application.Name.Name + (withVersion ? "." + source.Application.Name.Version.ToString() : "");

        private static string GetActionName(IActionReference actionReference) => actionReference.Namespace + "." + actionReference.Name.Name;

        /// <summary>
        /// Null, empty, whitespace-only and empty-Guid ids all become null.
        /// </summary>
        private static string NormalizeId(string interopInstanceId) => interopInstanceId == EmptyId || string.IsNullOrWhiteSpace(interopInstanceId) ? null : interopInstanceId;

        /// <summary>
        /// The flush is signalled first and the chain is read afterwards, so the awaited task
        /// covers the bookings registered up to that read.
        /// </summary>
        public async Task Flush()
        {
            Log.Info("Flush aggregated MIS events: start");

            _flushEventsSubject.OnNext(Unit.Default);

            Task task;
            lock (_lockObject)
            {
                task = _lastTask;
            }

            await task;

            Log.Info("Flush aggregated MIS events: end");
        }

        public void Dispose()
        {
            // Swapping in null makes a second Dispose a no-op, and concurrent calls dispose the
            // anchor only once.
            Interlocked.Exchange(ref _anchor, null)?.Dispose();
        }
    }


    /// <summary>
    /// Immutable pair of buffer limits: Threshold is passed to the buffer as its count limit and
    /// Timeout as its time limit.
    /// </summary>
    public class BufferFlushSettings
    {
        public int Threshold { get; }
        public TimeSpan Timeout { get; }

        public BufferFlushSettings(int threshold, TimeSpan timeout)
        {
            Threshold = threshold;
            Timeout = timeout;
        }
    }
}
