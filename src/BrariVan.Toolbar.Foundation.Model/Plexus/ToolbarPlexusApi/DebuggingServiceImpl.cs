/*
 * Exposes three diagnostic interop operations. GetTimeStream turns a requested tick period into an
 * interval observable and pipes it to the response channel. BreakConnection schedules a background
 * disconnect of the active interop client and replies at once. SyncApps chooses between a full
 * sync and pushing local updates, based on the request's mode. The bridge controller and the sync
 * service are held as Lazy, so neither is resolved until an operation needs it.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Linq;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;
using Generated.BrariVan;
using Google.Protobuf.WellKnownTypes;
using Plexus.Channels;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    /// <summary>
    /// Diagnostic interop operations: a timestamp tick stream, forced disconnect and app sync.
    /// </summary>
    internal class DebuggingServiceImpl
        : ToolbarClient.IDebuggingServiceImpl,
            DebuggingService.IGetTimeStreamImpl,
            DebuggingService.IBreakConnectionImpl,
            DebuggingService.ISyncAppsImpl
    {
        /// <summary>
        /// Resolved only when the background task of BreakConnection runs, not at construction.
        /// </summary>
        private readonly Lazy<IBridgeController> _bridgeControllerLazy;
        private readonly Lazy<IAppsSyncService> _appSyncService;

        public DebuggingServiceImpl(
            Lazy<IBridgeController> bridgeControllerLazy,
            Lazy<IAppsSyncService> appSyncService
        )
        {
            _bridgeControllerLazy = bridgeControllerLazy;
            _appSyncService = appSyncService;
        }

        public Task GetTimeStream(
            TimeStreamRequest request,
            IWritableChannel<TimeStreamResponse> responseStream,
            MethodCallContext context
        )
        {
            // Example: a 50 ms period fails the check below and throws, while 250 ms gives one
            // response every 250 ms.
            var timeSpanFromRequest = request.TickPeriod.ToTimeSpan();
            // Periods under 100 ms are rejected so a caller cannot request a very high tick rate.
            if (timeSpanFromRequest < MinTickPeriod)
            {
                throw new ArgumentOutOfRangeException(
                    $"Tick perioud can't be less than {MinTickPeriod}"
                );
            }

            // Each tick carries the UTC time at emission rather than the tick count that Interval
            // produces.
            var observable = Observable.Interval(timeSpanFromRequest).Select(
                _ => new TimeStreamResponse { Timestamp = Timestamp.FromDateTime(DateTime.UtcNow) }
            );

            // Interval never completes on its own, so the stream only ends from the caller's side,
            // through the call's cancellation token.
            return observable.PipeAsync(responseStream, context.CancellationToken);
        }

        public Task<Empty> BreakConnection(Empty request, MethodCallContext context)
        {
            // Runs in the background after a short delay, so the Empty reply can be sent before
            // the connection drops.
            TaskHelper.RunOnThreadPool(
                async () =>
                {
                    await Task.Delay(100);
                    // The ! asserts that a client is returned. Any failure in this background task
                    // cannot reach the caller, who has already been sent Empty.
                    var toolbarClient = (await _bridgeControllerLazy.Value.ActiveInteropConnection
                        .PlexusClientRepository.GetClientAsync<IToolbarClient>())!;
                    await toolbarClient.DisconnectAsync();
                }
            );

            return Task.FromResult(new Empty());
        }

        public async Task<Empty> SyncApps(SyncAppsRequest request, MethodCallContext context)
        {
            // Any mode other than refresh pushes local changes to the server.
            if (request.SyncMode == SyncAppsMode.SendLocalUpdatesAndGetAppsFromServer)
            {
                await _appSyncService.Value.SyncApps(true);
            }
            else
            {
                await _appSyncService.Value.SaveLocalUpdatesToServerAsync();
            }

            return new Empty();
        }

        /// <summary>
        /// Being static, this is initialized once for the type before any instance uses it,
        /// wherever it is declared in the class.
        /// </summary>
        private static readonly TimeSpan MinTickPeriod = TimeSpan.FromMilliseconds(100);
    }
}
