/*
 * Code-behind for the splash progress view; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    internal partial class SplashScreenProgressView : ContentControl
    {
        public SplashScreenProgressView()
        {
            InitializeComponent();
        }
    }
}
