/*
 * Code-behind for the session expiration view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.WebApps.UI
{
    public partial class SessionExpirationView : UserControl
    {
        public SessionExpirationView()
        {
            InitializeComponent();
        }
    }
}
