/*
 * Flushes pending events through three sinks, one after another: the interop event reporter, the
 * flush-events consumer and the autopush analytic client. Callers can trigger this directly, and
 * it also runs when the toolbar session is invalidating. That automatic flush depends on
 * Initialize having been called first, because Initialize is where the handler is subscribed. The
 * handler starts the flush without awaiting it and logs any failure instead of throwing.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Synapse.Client.Consume;

namespace BrariVan.Toolbar.UI.Services
{
	[ManualRegistration]
	public class EventsFlushService : IEventsFlushService, IToolbarApplicationService
	{
		private readonly IInteropEventReporter _interopEventReporter;
		private readonly IFlushEventsServiceConsumer _flushEventsActionInvocator;
		private readonly IAutopushAnalyticServiceClient _autopushAnalyticServiceClient;
		private readonly IToolbarContext _toolbarContext;

		private static ILog Log = LogManager.GetLogger<EventsFlushService>();

		public EventsFlushService(
			IInteropEventReporter interopEventReporter,
			IFlushEventsServiceConsumer flushEventsActionInvocator,
			IAutopushAnalyticServiceClient autopushAnalyticServiceClient,
			IToolbarContext toolbarContext
		)
		{
			_interopEventReporter = interopEventReporter;
			_flushEventsActionInvocator = flushEventsActionInvocator;
			_autopushAnalyticServiceClient = autopushAnalyticServiceClient;
			_toolbarContext = toolbarContext;
		}

		/// <summary>
		/// Each flush is awaited before the next one starts, so an exception from an earlier sink
		/// skips the later sinks and reaches the caller.
		/// </summary>
		public async Task FlushEvents()
		{
			await _interopEventReporter.FlushEvents();
			// Passing CancellationToken.None means nothing here can cancel this send.
			await _flushEventsActionInvocator.SendFlushEvents(CancellationToken.None);
			await _autopushAnalyticServiceClient.FlushEvents();
		}

		public Task Initialize()
		{
			_toolbarContext.SessionInvalidating += OnSessionInvalidation;
			return TaskHelper.CompletedTask;
		}

		private void OnSessionInvalidation(RegisterAsyncOperation registerAsyncOperation)
		{
			// The flush is started but not awaited, so the handler returns before flushing
			// finishes; failures go to Log with this message instead of back to the event raiser.
			TaskHelper.IgnoreAwait(FlushEvents(), Log, "Failed to flush events");
		}
	}
}
