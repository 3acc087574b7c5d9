/*
 * Code-behind for the layout history view; it only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutHistory
{
    public partial class LayoutHistoryView : UserControl
    {
        public LayoutHistoryView()
        {
            InitializeComponent();
        }
    }
}
