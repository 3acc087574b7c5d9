/*
 * Declares a stream of integer notification updates and an async call that shows all alerts.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IAlertsInteropSubscription
{
    IObservable<int> GetNotificationsStreaming();
    Task ShowAllAlerts();
}
