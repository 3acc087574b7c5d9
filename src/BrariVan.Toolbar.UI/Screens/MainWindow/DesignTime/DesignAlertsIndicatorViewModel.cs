using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.MyApps;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.DesignTime
{
    public class DesignAlertsIndicatorViewModel : NotifyPropertyChanged, IAlertsIndicatorViewModel
    {
        public DesignAlertsIndicatorViewModel()
        {
            // The show-alerts command returns an already completed task, so invoking it in the
            // designer does nothing and never waits.
            ShowElectronAlertsCommand = new AwaitableActionCommand(()=>TaskHelper.CompletedTask);
        }

        /// <inheritdoc />
        public int UnreadAlertsCount => 108;

        /// <inheritdoc />
        public bool Enabled => true;

        /// <inheritdoc />
        public bool IsLoading => false;

        /// <inheritdoc />
        public IAsyncCommand ShowElectronAlertsCommand { get; }
     
        /// <inheritdoc />
        public void Initialize() { }
    }
}
