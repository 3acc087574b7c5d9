/*
 * Binds the alert badge to a stream of unread counts. Initialize subscribes only once. Each count
 * updates the badge, marks it enabled and clears loading, while an error or completion disables it
 * and also clears loading. The command opens all alerts and logs any failure instead of throwing.
 * Dispose ends the subscription.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using Common.Logging;

namespace BrariVan.Toolbar.UI.Screens.MainWindow
{
    /// <summary>
    /// The alerts badge of the main window, fed by the alerts app's unread-count stream over
    /// Plexus. The indicator is enabled while the stream delivers counts and loading until the
    /// first one; a stream that fails or ends disables it.
    /// </summary>
    public class AlertsIndicatorViewModel : NotifyPropertyChanged, IAlertsIndicatorViewModel, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<AlertsIndicatorViewModel>();

        private readonly IAlertsInteropSubscription _alertsInteropSubscription;
        private IDisposable _subscription;
        private int _unreadAlertsCount;
        private bool _enabled;
        private bool _isLoading;

        public AlertsIndicatorViewModel(IAlertsInteropSubscription alertsInteropSubscription)
        {
            _alertsInteropSubscription = alertsInteropSubscription;
            ShowElectronAlertsCommand = new AwaitableActionCommand(ShowAlerts);
        }

        public int UnreadAlertsCount
        {
            get => _unreadAlertsCount;
            private set
            {
                if (value == _unreadAlertsCount) return;
                _unreadAlertsCount = value;
                OnPropertyChanged();
            }
        }

        public bool Enabled
        {
            get => _enabled;
            private set
            {
                if (value == _enabled) return;
                _enabled = value;
                OnPropertyChanged();
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            private set
            {
                if (value == _isLoading) return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public IAsyncCommand ShowElectronAlertsCommand { get; }

        public void Initialize()
        {
            // A second Initialize does nothing while a subscription exists, so at most one stream
            // feeds the badge.
            if (_subscription != null)
                return;

            // Loading is set before subscribing, so a stream that delivers a count immediately
            // still leaves loading false afterwards.
            IsLoading = true;
            _subscription = _alertsInteropSubscription.GetNotificationsStreaming().Subscribe(
                count =>
                {
                    // The setters raise PropertyChanged only on a real change, so repeated equal
                    // counts cause no view updates.
                    UnreadAlertsCount = count;
                    Enabled = true;
                    IsLoading = false;
                },
                e =>
                {
                    Log.Warn("The unread alerts stream failed; the alerts indicator is disabled", e);
                    Disable();
                },
                Disable);
        }

        private void Disable()
        {
            Enabled = false;
            IsLoading = false;
        }

        private async Task ShowAlerts()
        {
            try
            {
                // Failures are logged and swallowed, so the command's task completes normally and
                // the badge state is untouched.
                await _alertsInteropSubscription.ShowAllAlerts();
            }
            catch (Exception e)
            {
                Log.Warn("Failed to show the alerts", e);
            }
        }

        public void Dispose()
        {
            _subscription?.Dispose();
        }
    }
}
