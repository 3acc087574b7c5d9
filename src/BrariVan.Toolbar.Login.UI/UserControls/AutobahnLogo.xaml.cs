/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Login.UI.UserControls
{
    public partial class  AutobahnLogo : UserControl
    {
        public  AutobahnLogo()
        {
            InitializeComponent();
        }
    }
}
