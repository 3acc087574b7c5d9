/*
 * Opens a popup from a button: a single click shows it, and a double-click flips whether it stays
 * open before showing it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;

namespace BrariVan.Toolbar.Login.UI.UserControls
{
    public partial class ManageSecurityDevice : UserControl
    {
        public ManageSecurityDevice()
        {
            InitializeComponent();
        }

        private void MainButton_OnClick(object sender, RoutedEventArgs e)
        {
            Popup.IsOpen = true;
        }

        private void MainButton_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Each double-click toggles StaysOpen, so the popup alternates between closing on an
            // outside click and remaining open.
            Popup.StaysOpen = !Popup.StaysOpen;
            Popup.IsOpen = true;
        }
    }
}
