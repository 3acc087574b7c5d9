/*
 * Code-behind for the one-time-password login form; it only loads its markup.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoLoginForm
{
    public partial class NORTENOLoginFormView
    {
        public NORTENOLoginFormView()
        {
            InitializeComponent();
        }
    }
}
