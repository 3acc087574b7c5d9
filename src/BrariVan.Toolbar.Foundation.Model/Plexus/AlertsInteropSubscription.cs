/*
 * Wraps the Plexus alerts display service for the toolbar. GetNotificationsStreaming turns the
 * server stream of unread counts into an IObservable. Each subscription fetches the client, opens
 * its own call and forwards every count. Disposing the subscription cancels both the local read
 * and the remote call.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;
using Google.Protobuf.WellKnownTypes;
using Plexus.Channels;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

/// <summary>
/// IAlertsInteropSubscription over the toolbar Plexus client's alerts display service, which PlexusBrokerAutofacModule
/// registers: each subscription streams the unread alerts count until it is disposed.
/// </summary>
internal sealed class AlertsInteropSubscription : IAlertsInteropSubscription
{
    private readonly IToolbarClientProvider _toolbarClientProvider;

    public AlertsInteropSubscription(IToolbarClientProvider toolbarClientProvider)
    {
        _toolbarClientProvider = toolbarClientProvider;
    }

    public IObservable<int> GetNotificationsStreaming()
    {
        return Observable.Create<int>(async (observer, cancellationToken) =>
        {
            var client = await _toolbarClientProvider.GetToolbarClient().ConfigureAwait(false);
            var call = client.AlertsDisplayService.GetUnreadAlertsCountStream(new Empty());
            // Cancelling the call, not just the read loop, stops the server stream when the
            // subscriber goes away.
            using (cancellationToken.Register(call.Cancel))
            {
                await call.ResponseStream.ConsumeAsync(unread => observer.OnNext(unread.Count), cancellationToken).ConfigureAwait(false);
            }
            // Reached only when the stream ends normally; an exception in the lambda goes to the
            // observer's OnError instead.
            observer.OnCompleted();
        });
    }

    public async Task ShowAllAlerts()
    {
        var client = await _toolbarClientProvider.GetToolbarClient().ConfigureAwait(false);
        await client.AlertsDisplayService.ShowAllAlerts(new Empty());
    }
}
