using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    public partial class AppAlreadyRunningScreenView : UserControl
    {
        public AppAlreadyRunningScreenView()
        {
            InitializeComponent();
        }
    }
}
