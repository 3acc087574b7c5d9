/*
 * Creates address view models from model addresses and supplies an address view model with fixed
 * values. The factory wraps the address in a new ConnectivityAddressViewModel on every call, so
 * repeated calls for one address give separate instances. The stub sets its values once in its
 * constructor, and with private setters they never change afterward.
 */
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
    internal class ConnectivityAddressViewModelFactory : IConnectivityAddressViewModelFactory
    {
        public IConnectivityAddressViewModel Create(IConnectivityAddress address)
        {
            return new ConnectivityAddressViewModel(address);
        }
    }

    internal class ConnectivityAddressViewModelStub : IConnectivityAddressViewModel
    {
        public ConnectivityAddressViewModelStub()
        {
            Host = "http://appmarket.example";
            Port = "443";
            Title = "App Market Online";
            Status = ConnectivityAddressStatus.Fail;
            CheckDetails = "Bad response";
            // The empty handler keeps the event field non-null from construction onward.
            PropertyChanged = (a, d) => { };
        }

        public string Title { get; private set; }

        public string Host { get; private set; }

        public string Port { get; private set; }

        public ConnectivityAddressStatus Status { get; private set; }

        public string CheckResult { get; private set; }

        public string CheckDetails { get; private set; }

        #region Implementation of INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
