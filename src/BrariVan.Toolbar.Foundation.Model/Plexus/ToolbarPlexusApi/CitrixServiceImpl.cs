/*
 * Reports whether the process runs in a Citrix session and whether that session is connected, both
 * as one-shot calls and as a stream. In a Citrix session the constructor starts a thread-pool loop
 * that checks the connection every second and pushes only changes into a BehaviorSubject, which
 * streaming callers receive starting with its latest value. The loop stops once the toolbar raises
 * its shutting-down event.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using BrariVan.Toolbar.Foundation.Citrix;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Generated.BrariVan;
using Google.Protobuf.WellKnownTypes;
using Plexus;
using Plexus.Channels;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    internal sealed class CitrixServiceImpl :
        ToolbarClient.ICitrixServiceImpl,
        CitrixService.IIsCitrixSessionImpl,
        CitrixService.IIsConnectedImpl,
        CitrixService.IIsConnectedStreamImpl
    {
        private static readonly ILogger Log = LogManager.GetLogger<CitrixServiceImpl>();
        /// <summary>
        /// Null outside a Citrix session, since the constructor returns before creating it.
        /// </summary>
        private readonly BehaviorSubject<BoolValue> _subject;
        private TimeSpan _pollInterval;
        /// <summary>
        /// Set by the shutdown handler and read by the poll loop between checks, so the loop may
        /// finish one more check and delay after it is set.
        /// </summary>
        private bool _exit;
        private bool _lastStatus;
        private readonly ICitrixApi _citrixApi;

        public CitrixServiceImpl(
            IToolbarContext toolbarContext,
            ICitrixApi citrixApi
        )
        {
            _citrixApi = citrixApi;

            if (!_citrixApi.IsCitrixSession())
            {
                Log.Info("Not a Citrix session.");
                return;
            }

            Log.Info("Citrix session detected, starting to poll connection status.");

            _lastStatus = _citrixApi.IsConnected();
            // Seeded with the status read at startup, so a stream opened before the first change
            // still receives a value.
            _subject = new BehaviorSubject<BoolValue>(new BoolValue { Value = _lastStatus });
            _pollInterval = TimeSpan.FromSeconds(1);

            toolbarContext.ToolbarShuttingDown += _ => _exit = true;
            TaskHelper.ScheduleOnThreadPool(Poll);
        }

        private async Task Poll()
        {
            if (!_citrixApi.IsCitrixSession())
            {
                Log.Info("Not a Citrix session.");
                return;
            }

            Log.Info($"Citrix session detected. Polling session status every {_pollInterval:c}");

            while (!_exit)
            {
                Check();
                await Task.Delay(_pollInterval);
            }
        }

        private void Check()
        {
            try
            {
                var status = _citrixApi.IsConnected();

                // Only transitions are published: a repeat of the last status returns without
                // emitting.
                if (status == _lastStatus)
                {
                    return;
                }

                var statusString = status ? "Connected" : "Disconnected";
                Log.Info($"Citrix session {statusString}");
                _lastStatus = status;
                _subject.OnNext(new BoolValue { Value = status });
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so that one failed check does not end the poll
                // loop.
                Log.Warn("Error checking Citrix session status", ex);
            }
        }

        /// <summary>
        /// Both one-shot calls query the Citrix API on every request instead of using the polled
        /// status.
        /// </summary>
        public Task<BoolValue> IsCitrixSession(Empty request, MethodCallContext context)
        {
            return Task.FromResult(new BoolValue { Value = _citrixApi.IsCitrixSession() });
        }

        public Task<BoolValue> IsConnected(Empty request, MethodCallContext context)
        {
            return Task.FromResult(new BoolValue { Value = _citrixApi.IsConnected() });
        }

        public Task IsConnectedStream(
            Empty request,
            IWritableChannel<BoolValue> responseStream,
            MethodCallContext context
        )
        {
            // _subject is only assigned in a Citrix session; outside one the stream sends the
            // current status, which no poll changes.
            return (_subject ?? new BehaviorSubject<BoolValue>(new BoolValue { Value = _citrixApi.IsConnected() })).PipeAsync(responseStream, context.CancellationToken);
        }
    }
}
