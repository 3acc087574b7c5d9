/*
 * Code-behind for a header user control; the constructor only loads its XAML markup.
 */
using BrariVan.Toolbar.Login.UI.ViewModels.Common;
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Login.UI.UserControls
{
    public partial class Header : UserControl
    {
        public Header()
        {
            InitializeComponent();
        }
    }
}
