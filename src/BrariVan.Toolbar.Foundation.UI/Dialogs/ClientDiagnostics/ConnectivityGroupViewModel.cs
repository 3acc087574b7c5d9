/*
 * View model holding a group title fixed at construction; with a read-only field and a getter-only
 * property, it never raises change notification.
 */
using System.Diagnostics.CodeAnalysis;
using BrariVan.Toolbar.Foundation.Collections;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
    [ManualRegistration]
    internal class ConnectivityGroupViewModel : ViewModelBase, IConnectivityGroupViewModel
    {
        readonly string _title;

        public ConnectivityGroupViewModel(string title) 
        {
            _title = title;
        }

        public string Title => _title;
    }
}
