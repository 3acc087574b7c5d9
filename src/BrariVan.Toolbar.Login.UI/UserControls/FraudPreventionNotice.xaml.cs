/*
 * Code-behind for a user control that only loads its XAML content and holds no logic.
 */
using BrariVan.Toolbar.Login.UI.ViewModels.Common;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Login.UI.UserControls
{
    public partial class FraudPreventionNotice : UserControl
    {
        public FraudPreventionNotice()
        {
            InitializeComponent();
        }
    }
}
