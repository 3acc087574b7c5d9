/*
 * Lookless control for a connectivity group; the static constructor's metadata override makes WPF
 * draw it with a theme style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
    public class ConnectivityGroupView : Control
    {
        #region Constructors

        static ConnectivityGroupView() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ConnectivityGroupView),
                    new FrameworkPropertyMetadata(typeof(ConnectivityGroupView)));
        }

        public ConnectivityGroupView()
        {
        }
        #endregion
    }
}
