using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NewPin
{
    /// <summary>
    /// A PasswordBox's password can't be bound, so each change is handed to the view model here.
    /// </summary>
    public partial class NewPinView : UserControl
    {
        public NewPinView()
        {
            InitializeComponent();
        }

        private void NewPinBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is INewPinViewModel viewModel)
            {
                viewModel.NewPin = NewPinBox.SecurePassword;
            }
        }

        private void NewPinConfirmationBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is INewPinViewModel viewModel)
            {
                viewModel.NewPinConfirmation = NewPinConfirmationBox.SecurePassword;
            }
        }
    }
}
