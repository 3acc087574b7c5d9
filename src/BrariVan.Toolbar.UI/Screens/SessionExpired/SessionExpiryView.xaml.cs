/*
 * Code-behind for the session expiry view that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.UI.Screens.SessionExpired
{
    public partial class SessionExpiryView : UserControl
    {
        public SessionExpiryView()
        {
            InitializeComponent();
        }
    }
}
