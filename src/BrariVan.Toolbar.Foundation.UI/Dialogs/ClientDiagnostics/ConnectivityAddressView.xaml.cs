/*
 * Lookless control for one connectivity address; its whole appearance comes from a theme style.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
    public class ConnectivityAddressView : Control
    {
        static ConnectivityAddressView() {
            // Overriding the default style key makes WPF look up a style keyed to this type
            // instead of Control's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ConnectivityAddressView),
                    new FrameworkPropertyMetadata(typeof(ConnectivityAddressView)));
        }

        public ConnectivityAddressView()
        {
        }
    }
}
