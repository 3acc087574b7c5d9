/*
 * Collects Plexus invocation start and finish events, aggregates them in batches and publishes one
 * analytics event per group of similar calls. Each incoming event is wrapped as an
 * AggregatedPlexusEvent and pushed into a subject. Initialize subscribes a buffering pipeline to
 * that subject, and its batches go to SendAggregatedEvent. Each publish runs on the thread pool
 * and is chained into _lastTask, which FlushEvents awaits after signalling the flush subject.
 * Initialize must run before events arrive, because a subject with no subscriber drops what it is
 * given; on toolbar shutdown the reporter flushes, then disposes the pipeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush.Interop;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Plexus;
using Generated.Interop;
using LogManager = Common.Logging.LogManager;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
	[ManualRegistration]
	internal sealed class InteropEventReporter : IInteropEventReporter, IToolbarApplicationService
	{
		private static readonly ILog Log = LogManager.GetLogger<InteropEventReporter>();
		private static readonly TimeSpan FlushBufferPeriod = TimeSpan.FromMinutes(15);
		/// <summary>
		/// Passed as maximumLength to BufferWithAutoFlush in Initialize; together with
		/// FlushBufferPeriod, passed as flushPeriod, it sets how events are batched before
		/// SendAggregatedEvent sees them.
		/// </summary>
		private const int FlashBufferThreshold = 500;

		private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
		private readonly IInteropAppInstancesRepository _interopAppInstancesRepository;
		private readonly IToolbarContext _toolbarContext;
		private readonly Subject<AggregatedPlexusEvent> _methodCallFinishedEventAggregator = new Subject<AggregatedPlexusEvent>();
		/// <summary>
		/// Signalled by FlushEvents to force the buffer out early. It is owned by _anchor, so it is
		/// disposed together with the buffer subscription.
		/// </summary>
		private readonly Subject<Unit> _flushMisSubject = new Subject<Unit>();
		/// <summary>
		/// Holds the buffer subscription and _flushMisSubject. It stays null until Initialize runs,
		/// which is why Shutdown uses a null-conditional Dispose.
		/// </summary>
		private IDisposable _anchor;
		/// <summary>
		/// Chain of every publish task started so far. It starts out completed, so FlushEvents has
		/// something to await even before any batch is sent. It is read and replaced only under
		/// _lockObject.
		/// </summary>
		private Task _lastTask = TaskHelper.CompletedTask;
		private readonly object _lockObject = new object();
		
		public InteropEventReporter(
			IToolbarContext toolbarContext,
			IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
			IInteropAppInstancesRepository interopAppInstancesRepository)
		{
			_toolbarContext = toolbarContext;
			_autopushAnalyticServiceClient = autopushAnalyticServiceClient;
			_interopAppInstancesRepository = interopAppInstancesRepository;
		}

		public Task Initialize()
		{
			// The subscription and the flush subject are bundled so that a single Dispose in
			// Shutdown tears both down.
			_anchor = new CompositeDisposable(
				_methodCallFinishedEventAggregator
					.BufferWithAutoFlush(System.Reactive.Concurrency.Scheduler.Default, _flushMisSubject, flushPeriod: FlushBufferPeriod, maximumLength: FlashBufferThreshold,
						flushActionOnForce: flashSource => Log.Debug($"Flush events forced by {flashSource}"))
					.Subscribe(SendAggregatedEvent),
				_flushMisSubject
			);

			// The handler does not run Shutdown itself; it registers Shutdown as an async
			// operation with the shutdown callback.
			_toolbarContext.ToolbarShutdown += OnShutdown;

			return TaskHelper.CompletedTask;
		}

		/// <summary>
		/// Only started and finished invocations are reported. Any other event case falls through
		/// the switch and is ignored.
		/// </summary>
		public void OnInvocationEvent(InvocationEvent evt)
		{
			switch (evt.EventCase)
			{
				case InvocationEvent.EventOneofCase.InvocationFinished:
					OnInvocationFinished(evt.InvocationFinished);
					break;
				case InvocationEvent.EventOneofCase.InvocationStarted:
					OnInvocationStarted(evt.InvocationStarted);
					break;
			}
		}

		private void SendAggregatedEvent(IList<AggregatedPlexusEvent> events)
		{
			Log.Debug($"Send aggregated events: {events.Count}");
			// GroupingId leaves out instance ids and duration, so calls of the same method between
			// the same apps with the same result merge, whichever instances made them. For
			// example, three finished calls of 10, 20 and 40 ms become one event with count 3 and
			// averageDuration 23 (23.33 rounded).
			foreach (var groupOfEvents in events.GroupBy(@event => @event.GroupingId).ToList())
			{
				// The first event of the group supplies every field, including the instance ids
				// used to look up app keys; the other events only add to count and to the average.
				var evt = groupOfEvents.First();
				var averageMs = groupOfEvents.ToList().Average(x => x.DurationMs);

				// Started events carry no Result, so they are reported with the result text
				// "Started". Because their DurationMs is 0, they get an average of 0. The returned
				// task is what gets chained into _lastTask below.
				var sendTask = TaskHelper.ScheduleOnThreadPool(() => _autopushAnalyticServiceClient.EnqueueEventPublish(
					PlexusActionInvokedEvent.Create(
						evt.MethodId,
						evt.SourceAppId,
						MapTransportType(evt.SourceTransportType),
						sourceInstanceId: null,
						sourceAppKey: _interopAppInstancesRepository.GetAppKeyForPlexusInteropId(evt.SourceAppInstanceId, evt.SourceAppId),
						target: evt.TargetAppId,
						targetTransportType: MapTransportType(evt.TargetTransportType),
						targetInstanceId: null,
						targetAppKey: _interopAppInstancesRepository.GetAppKeyForPlexusInteropId(evt.TargetAppInstanceId, evt.TargetAppId),
						evt.ServiceId,
						evt.ServiceAliasId,
						!evt.Result.HasValue ? "Started" : evt.Result.ToString(), 
						count: groupOfEvents.Count(),
						averageDuration: (int) Math.Round(averageMs))));

				// to be sure we always wait all previous tasks
				lock (_lockObject)
				{
					// WhenAll with the previous chain yields one task that finishes only after
					// this send and all earlier ones. The lock keeps this read-modify-write from
					// racing the snapshot taken in FlushEvents.
					_lastTask = TaskHelper.WhenAll(_lastTask, sendTask);
				}
			}
		}

		/// <summary>
		/// Start and finish events go into the same subject, so one batch can mix them.
		/// SendAggregatedEvent tells them apart by whether Result has a value.
		/// </summary>
		private void OnInvocationFinished(InvocationFinishedEvent evtFinished) => _methodCallFinishedEventAggregator.OnNext(new AggregatedPlexusEvent(evtFinished));
		private void OnInvocationStarted(InvocationStartedEvent evtStarted) => _methodCallFinishedEventAggregator.OnNext(new AggregatedPlexusEvent(evtStarted));

		/// <summary>
		/// Shutdown is handed to the registration callback, which leaves to the toolbar context
		/// when it is awaited.
		/// </summary>
		private void OnShutdown(RegisterAsyncOperation register) => register(Shutdown);

		private async Task Shutdown()
		{
			// Flushing must come before disposal. Once _anchor is disposed the flush subject is
			// disposed too, and signalling it would then throw.
			await FlushEvents();
			Log.Info("Interop event reporter shutdown");
			_anchor?.Dispose();
		}
		
		/// <summary>
		/// Only waits for sends chained into _lastTask at the moment of the snapshot below. Batches
		/// sent after that point are not awaited.
		/// </summary>
		public async Task FlushEvents()
		{
			Log.Info($"Flush aggregated events: start");
			_flushMisSubject.OnNext(Unit.Default);
			Task lastTask;
			lock (_lockObject)
			{
				// The snapshot is taken under the lock and awaited outside it, since an await is
				// not allowed inside a lock statement.
				lastTask = _lastTask;
			}
			await lastTask;
			Log.Info($"Flush aggregated events: end");
		}

		/// <summary>
		/// Flattened copy of an invocation's descriptor plus its result and duration. It carries a
		/// GroupingId, computed once at construction, that SendAggregatedEvent uses for batching.
		/// </summary>
		private sealed class AggregatedPlexusEvent
		{
			public AggregatedPlexusEvent(InvocationFinishedEvent evt)
				: this(
					evt.InvocationDescriptor.Source.AppId, evt.InvocationDescriptor.Source.TransportType, FromProto(evt.InvocationDescriptor.Source.AppInstanceId),
					evt.InvocationDescriptor.Target.AppId, evt.InvocationDescriptor.Target.TransportType, FromProto(evt.InvocationDescriptor.Target.AppInstanceId),
					evt.InvocationDescriptor.ServiceId, evt.InvocationDescriptor.ServiceAliasId, evt.InvocationDescriptor.MethodId,
					evt.Result,
					evt.DurationMs)
			{
			}

			/// <summary>
			/// A start event has no result or duration yet, so Result is null and DurationMs is 0.
			/// </summary>
			public AggregatedPlexusEvent(InvocationStartedEvent evt)
				: this(
					evt.InvocationDescriptor.Source.AppId, evt.InvocationDescriptor.Source.TransportType, FromProto(evt.InvocationDescriptor.Source.AppInstanceId), 
					evt.InvocationDescriptor.Target.AppId, evt.InvocationDescriptor.Target.TransportType, FromProto(evt.InvocationDescriptor.Target.AppInstanceId),
					evt.InvocationDescriptor.ServiceId, evt.InvocationDescriptor.ServiceAliasId, evt.InvocationDescriptor.MethodId,
					null, 
					0)
			{
			}

			private AggregatedPlexusEvent(string sourceAppId, TransportType sourceTransportType, global::Plexus.UniqueId sourceAppInstanceId,
				string targetAppId, TransportType targetTransportType, global::Plexus.UniqueId targetAppInstanceId, 
				string serviceId, string serviceAliasId, string methodId,
				InvocationResult? result, long durationMs)
			{
				SourceAppId = sourceAppId;
				SourceTransportType = sourceTransportType;
				SourceAppInstanceId = sourceAppInstanceId;
				TargetAppId = targetAppId;
				TargetTransportType = targetTransportType;
				TargetAppInstanceId = targetAppInstanceId;
				ServiceId = serviceId;
				MethodId = methodId;
				Result = result;
				DurationMs = durationMs;
				ServiceAliasId = serviceAliasId;
				// Computed last, after every field it hashes has been set.
				GroupingId = GetGroupingId();
			}

			/// <summary>
			/// Plexus ID of application which sends method call (broker or app)
			/// </summary>
			public string SourceAppId { get; }
			public TransportType SourceTransportType { get; }
			/// <summary>
			/// Not part of GroupingId, so different instances of the same app share a group.
			/// </summary>
			public global::Plexus.UniqueId SourceAppInstanceId { get; }
			/// <summary>
			/// Plexus ID of target application (broker or app)
			/// </summary>
			public string TargetAppId { get; }
			public TransportType TargetTransportType { get; }
			public global::Plexus.UniqueId TargetAppInstanceId { get; }
			/// <summary>
			/// Plexus ID of service
			/// </summary>
			public string ServiceId { get; }
			/// <summary>
			/// Plexus ID of service alias. May be null
			/// </summary>
			public string ServiceAliasId { get; }
			/// <summary>
			/// Plexus ID of method
			/// </summary>
			public string MethodId { get; }
			/// <summary>
			/// Method result. Null if is not set.
			/// </summary>
			public InvocationResult? Result { get; }
			/// <summary>
			/// Time in milliseconds which was spended for method request
			/// </summary>
			public long DurationMs { get; }
			/// <summary>
			/// Group id uses for aggregation
			/// </summary>
			public int GroupingId { get; }

			/// <summary>
			/// Value equality over every descriptor field and Result, including the instance ids
			/// but not DurationMs. GetHashCode below uses the same set of fields.
			/// </summary>
			private bool Equals(AggregatedPlexusEvent other)
			{
				return string.Equals(SourceAppId, other.SourceAppId) && 
					SourceTransportType == other.SourceTransportType &&
					Equals(SourceAppInstanceId, other.SourceAppInstanceId) && 
					string.Equals(TargetAppId, other.TargetAppId) && 
					TargetTransportType == other.TargetTransportType && 
					Equals(TargetAppInstanceId, other.TargetAppInstanceId) && 
					string.Equals(ServiceId, other.ServiceId) && 
					string.Equals(ServiceAliasId, other.ServiceAliasId) &&
					string.Equals(MethodId, other.MethodId) && 
					Result == other.Result;
			}

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(null, obj)) return false;
				if (ReferenceEquals(this, obj)) return true;
				return obj is AggregatedPlexusEvent && Equals((AggregatedPlexusEvent)obj);
			}

			public override int GetHashCode()
			{
				unchecked
				{
					var hashCode = (SourceAppId != null ? SourceAppId.GetHashCode() : 0);
					hashCode = (hashCode*397) ^ SourceTransportType.GetHashCode();
					hashCode = (hashCode*397) ^ SourceAppInstanceId.GetHashCode();
					hashCode = (hashCode*397) ^ (TargetAppId != null ? TargetAppId.GetHashCode() : 0);
					hashCode = (hashCode*397) ^ TargetTransportType.GetHashCode();
					hashCode = (hashCode*397) ^ TargetAppInstanceId.GetHashCode();
					hashCode = (hashCode*397) ^ (ServiceId != null ? ServiceId.GetHashCode() : 0);
					hashCode = (hashCode*397) ^ (ServiceAliasId != null ? ServiceAliasId.GetHashCode() : 0);
					hashCode = (hashCode*397) ^ (MethodId != null ? MethodId.GetHashCode() : 0);
					hashCode = (hashCode*397) ^ Result.GetHashCode();
					return hashCode;
				}
			}

			/// <summary>
			/// Uses the same multiply-by-397-and-xor scheme as GetHashCode, but without the two
			/// instance ids, so it is coarser. A null string field counts as 0.
			/// </summary>
			private int GetGroupingId()
			{
				unchecked
				{
					var hashCode = (SourceAppId != null ? SourceAppId.GetHashCode() : 0);
					hashCode = (hashCode*397) ^ SourceTransportType.GetHashCode();
					hashCode = (hashCode*397) ^ (TargetAppId != null ? TargetAppId.GetHashCode() : 0);
					hashCode = (hashCode*397) ^ TargetTransportType.GetHashCode();
					hashCode = (hashCode*397) ^ (ServiceId != null ? ServiceId.GetHashCode() : 0);
					hashCode = (hashCode*397) ^ (ServiceAliasId != null ? ServiceAliasId.GetHashCode() : 0);
					hashCode = (hashCode*397) ^ (MethodId != null ? MethodId.GetHashCode() : 0);
					hashCode = (hashCode*397) ^ Result.GetHashCode();
					return hashCode;
				}
			}
		}

		/// <summary>
		/// Rebuilds the Plexus UniqueId from the Hi and Lo parts of the generated message.
		/// </summary>
		private static global::Plexus.UniqueId FromProto(Generated.Interop.UniqueId id) => global::Plexus.UniqueId.FromHiLo(id.Hi, id.Lo);
		/// <summary>
		/// The enum name is lowercased for the analytics payload, so a value named Foo is sent as
		/// "foo".
		/// </summary>
		private static string MapTransportType(TransportType transport) => transport.ToString().ToLower();
	}
}
