/*
 * Window code-behind that only loads its XAML through InitializeComponent and adds no behavior.
 */
using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen
{
    public partial class SplashScreenWindow : ToolbarWindow
    {
        public SplashScreenWindow()
        {
            InitializeComponent();
        }
    }
}
