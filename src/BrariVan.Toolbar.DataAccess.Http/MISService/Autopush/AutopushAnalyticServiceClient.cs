using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Utils;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Polly;

namespace BrariVan.Toolbar.DataAccess.Http.MISService.Autopush
{
    /// <summary>
    /// Queues autopush events and sends them to the location's autopush analytic server (where the
    /// web SSO cookie is installed) in batches, a JSON array per POST. Each enqueue starts a send in the background; FlushEvents sends what is queued and
    /// waits for it. Signed-in events wait in the queue until the toolbar is authenticated; public
    /// events go at once, with the user name, and only those whose descriptor allows the public API.
    /// </summary>
    [ManualRegistration]
    public class AutopushAnalyticServiceClient : IComprehensiveAutopushAnalyticServiceClient, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<AutopushAnalyticServiceClient>();
        private static readonly Uri EventsUri = new Uri("/api/events", UriKind.Relative);
        private static readonly Uri PublicEventsUri = new Uri("/api/public/events", UriKind.Relative);
        private const string EventSource = "TOOLBAR_NG";

        private readonly IToolbarContext _toolbarContext;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IToolbarVersionProvider _versionProvider;
        private readonly Lazy<IHttpClientFacade> _httpClient;
        private readonly ConcurrentQueue<string> _events = new ConcurrentQueue<string>();
        private readonly ConcurrentQueue<string> _publicEvents = new ConcurrentQueue<string>();
        private readonly SemaphoreSlim _sending = new SemaphoreSlim(1, 1);

        public AutopushAnalyticServiceClient(IHttpClientFactory httpClientFactory, IToolbarContext toolbarContext,
            IJsonSerializer jsonSerializer, IToolbarVersionProvider versionProvider)
        {
            _toolbarContext = toolbarContext;
            _jsonSerializer = jsonSerializer;
            _versionProvider = versionProvider;
            // Retry is off at the client level: the Polly policy of each send is the only retry layer.
            _httpClient = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(
                toolbarContext.Location.AutopushAnalyticServerUri,
                RequestOption.EnableKeepAlive,
                RequestOption.TimeoutIs10Sec,
                RequestOption.DisableRetry));
        }

        public void EnqueueEventPublish(IAutopushEventDto @event)
        {
            EnqueueEventsPublish(new[] { @event });
        }

        public void EnqueueEventsPublish(IEnumerable<IAutopushEventDto> events)
        {
            foreach (var @event in events)
            {
                _events.Enqueue(Serialize(@event.Data));
            }

            SendInBackground();
        }

        public void EnqueueEventPublish(string serializedEvent)
        {
            _events.Enqueue(serializedEvent);
            SendInBackground();
        }

        public void EnqueuePublicEventPublish(IAutopushEventDto @event)
        {
            if (!@event.EventDescriptor.AllowedInPublicApi)
            {
                Log.WarnFormat("Event {0} is not allowed in the public API, dropped", @event.EventDescriptor);
                return;
            }

            @event.Data[PublicAutopushEventFields.Username] = _toolbarContext.UserNameAfterFirstAuthentication;
            _publicEvents.Enqueue(Serialize(@event.Data));
            SendInBackground();
        }

        public async Task FlushEvents()
        {
            await _sending.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_toolbarContext.AuthenticatedWithSaml)
                {
                    await Send(EventsUri, _events).ConfigureAwait(false);
                }

                await Send(PublicEventsUri, _publicEvents).ConfigureAwait(false);
            }
            finally
            {
                _sending.Release();
            }
        }

        private string Serialize(Dictionary<string, object> data)
        {
            data[AutopushEventFields.EventId] = Guid.NewGuid().ToString("D");
            data[AutopushEventFields.SessionId] = _toolbarContext.ToolbarSessionId.ToString("D");
            data[AutopushEventFields.TrackerVersion] = _versionProvider.Version;
            data[AutopushEventFields.Source] = EventSource;
            return _jsonSerializer.Serialize(data);
        }

        private void SendInBackground()
        {
            FlushEvents().IgnoreAwait(Log, "Sending autopush events failed");
        }

        /// <summary>
        /// Takes everything queued and posts it as one batch. A batch that still fails after the
        /// retries is logged and dropped.
        /// </summary>
        private async Task Send(Uri uri, ConcurrentQueue<string> queue)
        {
            var batch = new List<string>();
            while (queue.TryDequeue(out var serialized))
            {
                batch.Add(serialized);
            }

            if (batch.Count == 0)
            {
                return;
            }

            var json = "[" + string.Join(",", batch) + "]";
            try
            {
                await Policy
                    .Handle<Exception>().RetryAndLogAsync(Log)
                    .ExecuteAsync(async () =>
                    {
                        using (var response = await _httpClient.Value.PostJsonAsync(uri, json, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                        {
                            response.EnsureSuccessStatusCode();
                        }
                    }).ConfigureAwait(false);
                Log.DebugFormat("Sent {0} autopush events to {1}", batch.Count, uri);
            }
            catch (Exception e)
            {
                Log.Warn($"Sending {batch.Count} autopush events to {uri} failed, dropped", e);
            }
        }

        public void Dispose()
        {
            if (_httpClient.IsValueCreated)
            {
                _httpClient.Value.Dispose();
            }
        }
    }
}
