/*
 * Contract for an alerts source: an async enabled check, observable loading and unread-count
 * streams, a display name and a show-all command.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AlertsIntegration
{
    public interface IAlertsApplication
    {
        Task<bool> IsIntegrationEnabled();
        IObservable<bool> LoadingSignal { get; }
        IObservable<int> UnreadAlertsCount { get; }
        string ApplicationName { get; }
        Task ShowAllAlerts();
    }
}
