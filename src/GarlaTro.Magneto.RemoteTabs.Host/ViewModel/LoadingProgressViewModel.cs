using System.Reactive;
using BrariVan.Common;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.ViewModel
{
    /// <summary>
    /// Loading progress of one remote view, fed by its entry point's progress notifications: a
    /// report with a percentage shows it, one without shows indeterminate progress; completion or
    /// an error ends the loading.
    /// </summary>
    internal sealed class LoadingProgressViewModel : NotificationModel, ILoadingProgressViewModel
    {
        private bool _isInfinite = true;
        private string _notificationText;
        private int _percentage;

        public bool IsInfinite
        {
            get { return _isInfinite; }
            private set { UpdateProperty(() => IsInfinite, ref _isInfinite, value); }
        }

        public string NotificationText
        {
            get { return _notificationText; }
            private set { UpdateProperty(() => NotificationText, ref _notificationText, value); }
        }

        public int Percentage
        {
            get { return _percentage; }
            private set { UpdateProperty(() => Percentage, ref _percentage, value); }
        }

        public void OnLoadingNotificaiton(Notification<ProgressReport> progressNotification)
        {
            if (progressNotification.Kind != NotificationKind.OnNext)
            {
                IsInfinite = false;
                Percentage = 100;
                NotificationText = null;
                return;
            }

            ProgressReport report = progressNotification.Value;
            IsInfinite = !report.IsPercentage;
            if (report.IsPercentage)
            {
                Percentage = report.Percentage;
            }

            NotificationText = report.Message;
        }
    }
}
