/*
 * Code-behind that only loads the view's XAML markup and adds no logic.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.StartupConnectionError
{
    /// <summary>
    /// Interaction logic for StartupConnectionErrorView.xaml
    /// </summary>
    public partial class StartupConnectionErrorView : UserControl
    {
        public StartupConnectionErrorView()
        {
            InitializeComponent();
        }
    }
}
