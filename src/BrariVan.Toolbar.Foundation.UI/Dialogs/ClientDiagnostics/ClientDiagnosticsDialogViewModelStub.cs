/*
 * Implements the diagnostics dialog view model contract with fixed, inert behaviour. The
 * connectivity check finishes at once without doing any work, IsBusy is always false, and Close
 * does nothing. Each read of the items list builds two new top-group view models, and the second
 * is titled "Autobahn FI". Status and the three command properties are kept in fields and raise
 * change notification through ViewModelBase only when the new value differs.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Proxy;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics    
{
    [ManualRegistration]
    internal class ClientDiagnosticsDialogViewModelStub : ViewModelBase, IClientDiagnosticsDialogViewModel
    {
        /// <summary>
        /// Returns an already completed task, so an awaiting caller carries on synchronously;
        /// proxySettings is ignored.
        /// </summary>
        public Task CheckConnectivity(ProxySettings proxySettings)
        {
            return Task.CompletedTask;
        }

        public IReadOnlyArray<IConnectivityTopGroupViewModel> ConnectivityDiagnosticItems
        {
            get
            {
                // A new array and read-only wrapper are built on every get, so two reads return
                // different instances; the first element keeps whatever title its own constructor
                // gives it.
                return new[]
                {
                    new ConnectivityTopGroupViewModelStub() , new ConnectivityTopGroupViewModelStub() { Title = "Autobahn FI" }
                }.ToReadOnlyArray();
            }
        }

        public bool IsBusy => false;

        private AggregatedConnectivityStatus _status;
        public AggregatedConnectivityStatus Status
        {
            get { return _status; }
            private set
            {
                // The equality guard stops PropertyChanged firing when the same status is assigned
                // again.
                if (value == _status) return;
                _status = value;
                OnPropertyChanged();
            }
        }

        public void Close()
        {
        }

        private ICommand _retestCommand;

        public ICommand RetestCommand
        {
            get { return _retestCommand; }
            // Unlike the other two commands, this setter is public, so outside code can assign the
            // retest command.
            set
            {
                // Equals(object, object) copes with null on either side, so assigning null twice
                // raises only one notification.
                if (Equals(value, _retestCommand)) return;
                _retestCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand _showReportCommand;

        public ICommand ShowReportCommand
        {
            get { return _showReportCommand; }
            private set
            {
                if (Equals(value, _showReportCommand)) return;
                _showReportCommand = value;
                OnPropertyChanged();
            }
        }

        private ICommand _copyForEmailCommand;

        public ICommand CopyForEmailCommand
        {
            get { return _copyForEmailCommand; }
            private set
            {
                if (Equals(value, _copyForEmailCommand)) return;
                _copyForEmailCommand = value;
                OnPropertyChanged();
            }
        }
    }
}
