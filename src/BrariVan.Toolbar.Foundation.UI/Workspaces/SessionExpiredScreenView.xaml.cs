/*
 * Code-behind for a session-expired screen control; it only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    public partial class SessionExpiredScreenView : UserControl
    {
        public SessionExpiredScreenView()
        {
            InitializeComponent();
        }
    }
}
