/*
 * Code-behind for the diagnostics view that only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.ClientDiagnostics {
    public partial class ClientDiagnosticsView : UserControl {
        public ClientDiagnosticsView() {
            InitializeComponent();
        }
    }
}
