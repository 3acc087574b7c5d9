/*
 * Alerts indicator: unread count, enabled and loading flags, an asynchronous command to show the
 * alerts, and Initialize, with change notification.
 */
using System.ComponentModel;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.UI.Screens.MainWindow
{
    public interface IAlertsIndicatorViewModel : INotifyPropertyChanged
    {
        int UnreadAlertsCount { get; }
        bool Enabled { get; }
        bool IsLoading { get; }
        IAsyncCommand ShowElectronAlertsCommand { get; }
        void Initialize();
    }
}
