/*
 * Code-behind for the insufficient-permission screen; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    /// <summary>
    /// Interaction logic for InsufficientPermissionScreenView.xaml
    /// </summary>
    public partial class InsufficientPermissionScreenView : UserControl
    {
        public InsufficientPermissionScreenView()
        {
            InitializeComponent();
        }
    }
}
