/*
 * Code-behind for the password login form; it only loads its markup.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.PasswordLoginForm
{
    public partial class PasswordLoginFormView
    {
        public PasswordLoginFormView()
        {
            InitializeComponent();
        }
    }
}
