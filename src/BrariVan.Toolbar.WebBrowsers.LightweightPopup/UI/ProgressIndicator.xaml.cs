/*
 * Code-behind for a user control whose content is defined entirely in its XAML; the constructor
 * only loads that markup.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI
{
    /// <summary>
    /// Interaction logic for ProgressIndicator.xaml
    /// </summary>
    public partial class ProgressIndicator : UserControl
    {
        public ProgressIndicator()
        {
            InitializeComponent();
        }
    }
}
