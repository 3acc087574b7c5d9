using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    public partial class InAppNavigationView : UserControl
    {
        public InAppNavigationView()
        {
            InitializeComponent();
        }
    }
}
