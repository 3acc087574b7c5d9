/*
 * Maps a model connectivity group to a view model that carries only its title, and provides a stub
 * group view model with a preset title whose setter notifies on change.
 */
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
    internal class ConnectivityGroupViewModelFactory : IConnectivityGroupViewModelFactory
    {
        public IConnectivityGroupViewModel Create(IConnectivityGroup group)
        {
            // Only Title is copied; a null group makes this member access throw
            // NullReferenceException.
            return new ConnectivityGroupViewModel(group.Title);
        }
    }

    internal class ConnectivityGroupViewModelStub : ViewModelBase, IConnectivityGroupViewModel
    {
        private string _title;
  
        public ConnectivityGroupViewModelStub()
        {
            Title = "APAC region";
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title) return;
                _title = value;
                OnPropertyChanged();
            }
        }
    }
}
