/*
 * Code-behind for the app icons view, which builds its XAML content and swallows right-button
 * presses on the apps list.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.MyApps
{
    /// <summary>
    /// Interaction logic for AppIconsView.xaml
    /// </summary>
    public partial class AppIconsView : UserControl
    {
        public AppIconsView()
        {
            this.InitializeComponent();
        }

        private void AppsList_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

            // This stops the press from reaching the list.
            e.Handled = true;
        }
    }
}
