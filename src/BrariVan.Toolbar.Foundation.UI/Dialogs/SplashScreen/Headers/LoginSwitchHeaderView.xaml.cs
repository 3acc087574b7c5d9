/*
 * Code-behind for the login switch header view. It only loads its XAML.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Headers
{
    public partial class LoginSwitchHeaderView : UserControl
    {
        public LoginSwitchHeaderView()
        {
            InitializeComponent();
        }
    }
}
