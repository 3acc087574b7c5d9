/*
 * Code-behind for the progress XAML view; it only loads the markup.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.Progress
{
    public partial class ProgressView : UserControl
    {
        public ProgressView()
        {
            InitializeComponent();
        }
    }
}
