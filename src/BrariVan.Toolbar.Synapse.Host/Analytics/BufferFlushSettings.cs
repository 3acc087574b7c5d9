/*
 * Collects MIS events for requests and books them in batches. OnNext builds a key for each request
 * through the helper and pushes the key and its elapsed time into a subject. That subject passes
 * through BufferWithAutoFlush, set by threshold, timeout and a flush subject. Each list it emits
 * goes to SendAggregatedEvent, which groups the events by key and schedules one booking per group,
 * chaining every booking into _lastTask. Flush signals the buffer and then awaits that chain.
 * ChangeFlushSettings holds the write lock so that no event is published while the subscription is
 * swapped.
 */
using System;
using System.Linq;
using System.Reactive;
using Common.Logging;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Synapse.Host.Analytics
{
	/// <summary>
	/// An immutable pair with value equality. The == and != operators go through static
	/// object.Equals, so two nulls compare equal and a null never reaches the typed Equals.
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

		public override bool Equals(object obj) => (obj is BufferFlushSettings objectOfSameType) && Equals(objectOfSameType);

		protected bool Equals(BufferFlushSettings other) => Threshold == other.Threshold && Timeout.Equals(other.Timeout);

		/// <summary>
		/// Overflow wraps because of unchecked. For example, Threshold 10 gives 3970, which is then
		/// XORed with the timeout's hash.
		/// </summary>
		public override int GetHashCode() => unchecked((Threshold * 397) ^ Timeout.GetHashCode());

		public static bool operator ==(BufferFlushSettings left, BufferFlushSettings right) => Equals(left, right);

		public static bool operator !=(BufferFlushSettings left, BufferFlushSettings right) => !Equals(left, right);

		/// <summary>
		/// The "g" format prints five seconds as 0:00:05.
		/// </summary>
		public override string ToString() => $"Threshold: {Threshold}, Timeout: {Timeout:g}";
	}

	internal class MisEventAggregator : IMisEventAggregator
	{
		private static readonly ILog Log = LogManager.GetLogger<MisEventAggregator>();
		private readonly IHostSynapseClient _hostSynapseClient;
		private readonly MisEventAggregatorHelper _helper;
		/// <summary>
		/// This field is not readonly because Dispose exchanges it for null.
		/// </summary>
		private System.Reactive.Subjects.Subject<Unit> _flushEventsSubject = new System.Reactive.Subjects.Subject<Unit>();
		private readonly System.Reactive.Subjects.Subject<Tuple<MisEventKey, TimeSpan>> _eventsSubject = new System.Reactive.Subjects.Subject<Tuple<MisEventKey, TimeSpan>>();
		/// <summary>
		/// OnNext takes the read lock, so many producers can publish at once. ChangeFlushSettings
		/// takes the write lock, so no event can arrive while the old subscription is gone and the
		/// new one is not yet made.
		/// </summary>
		private readonly System.Threading.ReaderWriterLockSlim _subscriptionLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);

		/// <summary>
		/// Starts as a completed task and grows by WhenAll with each booking; it is read and
		/// replaced only under _lockObject.
		/// </summary>
		private System.Threading.Tasks.Task _lastTask = System.Threading.Tasks.Task.FromResult(true);
		private readonly object _lockObject = new object();
		private readonly object _disposeLock = new object();

		private IDisposable _eventsSubscription;
		private bool _isDisposed;

		public BufferFlushSettings FlushSettings { get; private set; }

		public MisEventAggregator(IHostSynapseClient hostSynapseClient, MisEventAggregatorHelper helper, BufferFlushSettings flushSettings)
		{
			_hostSynapseClient = hostSynapseClient;
			_helper = helper;
			InitializeSubscription(flushSettings);
			FlushSettings = flushSettings;
		}

		public void OnNext(RequestType requestType, IActionReference action, IApplicationInstanceReference source, string sourceAppInstanceId,
			IApplicationInstanceReference target, string targetAppInstanceId, RequestExecutionResult result, TimeSpan elapsedTime)
		{
			// The elapsed time travels with the key so that each group's average duration can be
			// computed later.
			var key = _helper.CreateMisEventKey(requestType, action, source, _helper.GetAppKey(source),
				target, _helper.GetAppKey(target), result);

			Log.Debug("New MIS event: " + key.IntSrcAppKey +  ">"  + key.IntTrgAppKey + ": " + key.Action);
			_subscriptionLock.EnterReadLock();
			try
			{
				_eventsSubject.OnNext(Tuple.Create(key, elapsedTime));
			}
			finally
			{
				_subscriptionLock.ExitReadLock();
			}
		}

		public async System.Threading.Tasks.Task Flush()
		{
			Log.Info("Flush aggregated MIS events: start");
			// The signal makes the buffer emit what it holds. The snapshot of _lastTask taken
			// under the lock lets the caller await every booking chained so far.
			_flushEventsSubject.OnNext(Unit.Default);

			System.Threading.Tasks.Task task;
			lock (_lockObject)
			{
				task = _lastTask;
			}

			await task;
			Log.Info("Flush aggregated MIS events: end");
		}

        public void Dispose()
		{
			lock (_disposeLock)
			{
				// The flag is set under _disposeLock, the same lock ChangeFlushSettings checks, so
				// no new subscription is created after disposal. The Exchange calls leave null
				// behind, which makes a second Dispose do nothing.
				_isDisposed = true;
				var subscription = System.Threading.Interlocked.Exchange(ref _eventsSubscription, null);
				subscription?.Dispose();
				var flushSubject = System.Threading.Interlocked.Exchange(ref _flushEventsSubject, null);
				flushSubject?.Dispose();
			}
		}

		public async System.Threading.Tasks.Task ChangeFlushSettings(BufferFlushSettings flushSettings)
		{
			Log.Info($"ChangeFlushSettings: {flushSettings}");
			_subscriptionLock.EnterWriteLock();
			System.Threading.Tasks.Task flushed;
			try
			{
				// Flush hands the buffer on before its first await; the bookings are awaited after
				// the write lock is left, since the lock must be left on the thread that took it.
				flushed = Flush();

				lock (_disposeLock)
				{
					// After disposal this returns without subscribing again and leaves
					// FlushSettings unchanged.
					if (_isDisposed) return;
					var subscription = System.Threading.Interlocked.Exchange(ref _eventsSubscription, null);
					subscription?.Dispose();

					InitializeSubscription(flushSettings);
				}
				FlushSettings = flushSettings;
			}
			finally
			{
				_subscriptionLock.ExitWriteLock();
			}

			await flushed;
		}

		private void InitializeSubscription(BufferFlushSettings flushSettings)
		{
			_eventsSubscription = _eventsSubject
				.BufferWithAutoFlush(System.Reactive.Concurrency.Scheduler.Default, _flushEventsSubject, flushSettings.Timeout, flushSettings.Threshold, 
					source => Log.Debug($"Flush events forced by {source}"))
				.Subscribe(SendAggregatedEvent);
		}

		private void SendAggregatedEvent(System.Collections.Generic.IList<Tuple<MisEventKey, TimeSpan>> tuples)
		{
			Log.Debug($"Register batch of events: {tuples.Count}");
			// Grouping uses the Equals and GetHashCode of MisEventKey.
			var grouped = tuples.GroupBy(tuple => tuple.Item1).ToList();

			Log.Debug($"Sending {grouped.Count} records");
			foreach(var group in grouped)
			{
				var key = group.Key;
				var items = group.ToList();
				var count = items.Count;
				// The average is truncated to whole milliseconds. For example, 120, 130 and 135 ms
				// give count 3 and duration 128.
				var average = (int)items.Average(x => x.Item2.TotalMilliseconds);
				var misParameters = new System.Collections.Generic.Dictionary<string, string>()
				{
					{ "action_type", key.ActionType },
					{ "action", key.Action },
					{ "action_version", key.ActionVersion },
					{ "int_src", key.IntSrc },
					{ "int_src_version", key.IntSrcVersion },
					{ "int_src_id", null },
					{ "int_src_app_key", key.IntSrcAppKey },
					{ "int_trg", key.IntTrg },
					{ "int_trg_version", key.IntTrgVersion },
					{ "int_trg_id", null },
					{ "int_trg_app_key", key.IntTrgAppKey },
					{ "res", key.Res },
					{ "count", count.ToString(System.Globalization.CultureInfo.InvariantCulture) },
					{ "duration", average.ToString(System.Globalization.CultureInfo.InvariantCulture) }
				};
				// Exceptions are logged and dropped, so one failed booking does not fault the
				// _lastTask chain that Flush awaits.
				var task = TaskHelper.ScheduleOnThreadPool(
						() => _hostSynapseClient.BookMisEvent("synapse-action-invoked", misParameters))
					.LogAndIgnoreExceptions(Log, "Exception happened during booking MIS event");

				lock (_lockObject)
				{
					_lastTask = TaskHelper.WhenAll(_lastTask, task);
				}
			};
		}
	}

	internal class MisEventAggregatorHelper : IDisposable
	{
		private Configuration.IApplicationMap _applicationMap;
		private static readonly string EmptyId = Guid.Empty.ToString();
		private readonly IDisposable _interopConfigSubscription;

		public MisEventAggregatorHelper(Configuration.IInteropConfigurationProvider interopConfigurationProvider)
		{
			// Every map the source emits replaces the stored one. Until the first map arrives,
			// GetAppKey returns null for services other than the toolbar ones.
			_interopConfigSubscription = interopConfigurationProvider.ApplicationMapSource.Subscribe(map => _applicationMap = map);
		}

		public string GetServiceName(IApplicationInstanceReference source, bool withVersion = false)
		{
			// For example, namespace "A.B", name "Svc" and version 2 give "A.B.Svc", or
			// "A.B.Svc.2" when the version is requested.
			return source.Application.Namespace + "." + source.Application.Name.Name + (withVersion ? "." + source.Application.Name.Version.ToString() : "");
		}

		public string GetActionName(IActionReference actionReference)
		{
			return actionReference.Namespace + "." + actionReference.Name.Name;
		}

		public string NormalizeId(string interopInstanceId)
		{
			// Returns null for null, blank text or text equal to EmptyId; any other input comes
			// back unchanged.
			if (interopInstanceId == MisEventAggregatorHelper.EmptyId || string.IsNullOrWhiteSpace(interopInstanceId)) return null;
			return interopInstanceId;
		}

		public string GetAppKey(IApplicationInstanceReference appInstanceRef)
		{
			// Quick hack for removing toolbar-ng instance
			if (WellKnownSynapseInteropKeys.ToolbarServices.Contains(GetServiceName(appInstanceRef, false)))
			{
				// Toolbar services are matched by their name without a version and get this fixed
				// key. All other services are looked up in the map by their versioned name.
				return "TBNG";
			}

			return _applicationMap?.GetAppKey(GetServiceName(appInstanceRef, true));
		}

		public MisEventKey CreateMisEventKey(RequestType requestType,
			IActionReference action,
			IApplicationInstanceReference source, string sourceAppKey,
			IApplicationInstanceReference target, string targetAppKey,
			RequestExecutionResult result)
		{
			return new MisEventKey
			{
				ActionType = requestType.ToString(),
				Action = GetActionName(action),
				ActionVersion = action.Name.Version.ToString(),
				IntSrc = GetServiceName(source),
				IntSrcVersion = source.Application.Name.Version.ToString(),
				IntSrcAppKey = sourceAppKey,
				IntTrg = GetServiceName(target),
				IntTrgVersion = target.Application.Name.Version.ToString(),
				IntTrgAppKey = targetAppKey,
				Res = result.ToString(),
			};
		}

		public void Dispose()
		{
			_interopConfigSubscription?.Dispose();
		}
	}
}
