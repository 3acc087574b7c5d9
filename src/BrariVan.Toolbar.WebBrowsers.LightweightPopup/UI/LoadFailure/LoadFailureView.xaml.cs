/*
 * Code-behind for the load-failure XAML view; it only loads the markup.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.LoadFailure
{
    public partial class LoadFailureView : UserControl
    {
        public LoadFailureView()
        {
            InitializeComponent();
        }
    }
}
