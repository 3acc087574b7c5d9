/*
 * Builds top group view models, handing each one the group and address factories it was given, so
 * every top group builds its rows the same way.
 */
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
    internal class ConnectivityTopGroupViewModelFactory : IConnectivityTopGroupViewModelFactory
    {
        private readonly IConnectivityGroupViewModelFactory _groupViewModelFactory;
        private readonly IConnectivityAddressViewModelFactory _addressViewModelFactory;

        public ConnectivityTopGroupViewModelFactory(IConnectivityGroupViewModelFactory groupViewModelFactory,
            IConnectivityAddressViewModelFactory addressViewModelFactory)
        {
            _groupViewModelFactory = groupViewModelFactory;
            _addressViewModelFactory = addressViewModelFactory;
        }

        public IConnectivityTopGroupViewModel Create(IConnectivityTopGroup topGroup)
        {
            // Makes a new view model on each call, and that view model subscribes to the given top
            // group's check events.
            return new ConnectivityTopGroupViewModel(topGroup, _groupViewModelFactory, _addressViewModelFactory);
        }
    }
}
