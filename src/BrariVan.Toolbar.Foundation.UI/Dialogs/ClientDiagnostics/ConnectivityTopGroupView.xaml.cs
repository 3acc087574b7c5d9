/*
 * Code-behind for the top group view; the constructor only builds its XAML-defined content through
 * InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics
{
    /// <summary>
    /// Interaction logic for ConnectivityTopGroupView.xaml
    /// </summary>
    public partial class ConnectivityTopGroupView : UserControl
    {
        public ConnectivityTopGroupView()
        {
            InitializeComponent();
        }
    }
}
