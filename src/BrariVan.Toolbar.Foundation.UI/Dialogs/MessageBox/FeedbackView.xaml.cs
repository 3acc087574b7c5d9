/*
 * Code-behind for the feedback dialog view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox
{
    public partial class FeedbackView : UserControl
    {
        public FeedbackView()
        {
            InitializeComponent();
        }
    }
}
