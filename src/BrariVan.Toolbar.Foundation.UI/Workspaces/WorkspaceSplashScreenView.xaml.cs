/*
 * Code-behind for the splash control; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    public partial class WorkspaceSplashScreenView : UserControl
    {
        public WorkspaceSplashScreenView()
        {
            InitializeComponent();
        }
    }
}
