/*
 * Code-behind for the SecurID login form view; it only loads the XAML-defined controls.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.SecurIdLoginForm
{
    public partial class SecureIdLoginFormView : UserControl
    {
        public SecureIdLoginFormView()
        {
            InitializeComponent();
        }

    }
}
