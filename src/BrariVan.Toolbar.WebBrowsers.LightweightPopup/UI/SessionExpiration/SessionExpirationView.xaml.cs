/*
 * Code-behind for the cover that BrowserPanelView shows on session expiry or renewal, with a
 * SessionExpirationInfo as its DataContext.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.SessionExpiration
{
    /// <summary>
    /// Interaction logic for SessionExpirationView.xaml
    /// </summary>
    public partial class SessionExpirationView : UserControl
    {
        public SessionExpirationView()
        {
            InitializeComponent();
        }
    }
}
