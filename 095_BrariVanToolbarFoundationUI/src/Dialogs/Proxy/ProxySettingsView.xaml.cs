using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.Proxy
{
    public partial class ProxySettingsView : UserControl
    {
        public ProxySettingsView()
        {
            // InitializeComponent loads the XAML for this view and must run before any of its
            // named elements are touched.
            InitializeComponent();
        }
    }
}
