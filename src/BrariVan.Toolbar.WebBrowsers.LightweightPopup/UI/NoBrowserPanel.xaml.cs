/*
 * Code-behind for the placeholder that BrowserPanelView shows when building a browser panel fails;
 * it only loads its XAML.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI
{
    /// <summary>
    /// Interaction logic for NoBrowserPanel.xaml
    /// </summary>
    public partial class NoBrowserPanel : UserControl
    {
        public NoBrowserPanel()
        {
            InitializeComponent();
        }
    }
}
