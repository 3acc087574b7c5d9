/*
 * Code-behind for the help view; it only loads its markup's components.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.NortenoHelpScreen
{
    public partial class NortenoHelpView : UserControl
    {
        public NortenoHelpView()
        {
            InitializeComponent();
        }
    }
}
