/*
 * Turns Synapse environment callbacks into two outputs. App connect and disconnect callbacks are
 * logged at once, then converted into EventMessage1 values and published on a subject from actions
 * posted to a thread-pool queue, so the callback does not build or publish the message itself.
 * Request start and end callbacks go straight to the MIS event aggregator for analytics.
 * GetEventStream exposes the subject with both subscription and delivery on the default scheduler.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Synchronization;
using BrariVan.Synapse;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Environment.Environment.Events;

namespace BrariVan.Toolbar.Synapse.Host
{
	internal sealed class SynapseEventListener : IEventListener, ISynapseEvents
	{
		private static readonly ILog Log = LogManager.GetLogger<SynapseEventListener>();
		private readonly IMisEventAggregator _misEventAggregator;
		private readonly ThreadPoolActionQueue _threadPoolActionQueue = new ThreadPoolActionQueue();
		/// <summary>
		/// A plain Subject keeps no history: subscribers only see events published after they have
		/// subscribed.
		/// </summary>
		private readonly Subject<EventMessage1> _eventStream = new Subject<EventMessage1>();

		public SynapseEventListener(IMisEventAggregator misEventAggregator)
		{
			_misEventAggregator = misEventAggregator;
		}

		public void AppConnected(AppConnectedEventArgs args)
		{
			Log.InfoFormat("App connected: {0}", args.ApplicationInstanceReference);

			_threadPoolActionQueue.Post(() =>
			{
				// Both payloads are always set: the one not matching Type carries an empty
				// connection descriptor, so consumers must choose the payload by Type. A reference
				// without a broker yields an empty broker id.
				_eventStream.OnNext(EventMessage1.NewBuilder()
					.SetType(EventType1.AppConnected)
					.SetAppConnected(AppConnectedEventMessage1.NewBuilder().SetConnection(AppConnectionDescriptorMessage1.NewBuilder()
						.SetApplicationId(args.ApplicationInstanceReference.Application.ToString())
						.SetApplicationInstanceId(args.ApplicationInstanceId)
						.SetConnectionId(args.ApplicationInstanceReference.Instance)
						.SetBrokerId(args.ApplicationInstanceReference.Broker == null ? string.Empty : args.ApplicationInstanceReference.Broker.Id.ToString())
						.Build()).Build())
					.SetAppDisconnected(AppDisconnectedEventMessage1.NewBuilder().SetConnection(AppConnectionDescriptorMessage1.NewBuilder().Build()).Build())
					.Build());

				Log.TraceFormat("Notified: App {0} connected", args.ApplicationInstanceReference);
			});
		}

		public void AppDisconnected(AppDisconnectedEventArgs args)
		{
			Log.InfoFormat("App disconnected: {0}", args.ApplicationInstanceReference);

			_threadPoolActionQueue.Post(() =>
			{
				// Mirror of AppConnected, except that here the connected payload is the empty one.
				_eventStream.OnNext(EventMessage1.NewBuilder()
					.SetType(EventType1.AppDisconnected)
					.SetAppDisconnected(AppDisconnectedEventMessage1.NewBuilder().SetConnection(AppConnectionDescriptorMessage1.NewBuilder()
						.SetApplicationId(args.ApplicationInstanceReference.Application.ToString())
						.SetApplicationInstanceId(args.ApplicationInstanceId)
						.SetConnectionId(args.ApplicationInstanceReference.Instance)
						.SetBrokerId(args.ApplicationInstanceReference.Broker == null ? string.Empty : args.ApplicationInstanceReference.Broker.Id.ToString())
						.Build()).Build())
					.SetAppConnected(AppConnectedEventMessage1.NewBuilder().SetConnection(AppConnectionDescriptorMessage1.NewBuilder().Build()).Build())
					.Build());

				Log.TraceFormat("Notified: App {0} disconnected", args.ApplicationInstanceReference);
			});
		}

		public void RequestStarted(RequestStartedEventArgs args)
		{
			Log.Info($"Request started: {args.Action} from app {args.Source} ({args.SourceAppInstanceId}) to {args.Target} ({args.TargetAppInstanceId}).");

			// Only streaming (publish) requests are recorded at start, as a success with zero elapsed time;
			// every request type is recorded again when it ends.
			if( args.RequestType == RequestType.StreamingStarted ) {
				// next data collection only on "publish" request mode
				_misEventAggregator.OnNext(args.RequestType, args.Action, args.Source, args.SourceAppInstanceId, args.Target, args.TargetAppInstanceId, RequestExecutionResult.Success, TimeSpan.Zero);
			}
		}

		public void RequestEnded(RequestEndedEventArgs args)
		{
			Log.Info($"Request finished: {args.Action} from app {args.Source} ({args.SourceAppInstanceId}) to {args.Target} ({args.TargetAppInstanceId}). Result: {args.Result} in {args.ElapsedTime.TotalMilliseconds} ms.");

			// Called directly on the callback thread, unlike the connection events, which go
			// through the queue.
			_misEventAggregator.OnNext(args.RequestType, args.Action, args.Source, args.SourceAppInstanceId, args.Target, args.TargetAppInstanceId, args.Result, args.ElapsedTime);
		}

		public IObservable<EventMessage1> GetEventStream()
		{
			// ObserveOn delivers each event on the thread pool, and SubscribeOn also makes the
			// subscription itself asynchronous. Events published just after this call returns may
			// therefore arrive before the subscription is in place and be lost.
			return _eventStream
									.ObserveOn(Scheduler.Default)
									.SubscribeOn(Scheduler.Default);
		}
	}
}
