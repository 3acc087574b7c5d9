/*
 * Code-behind for the crash dialog view; construction only loads the XAML markup.
 */
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.PandoraCrashDialog
{
    public partial class PandoraCrashDialogView : UserControl
    {
        public PandoraCrashDialogView()
        {
            InitializeComponent();
        }
    }
}
