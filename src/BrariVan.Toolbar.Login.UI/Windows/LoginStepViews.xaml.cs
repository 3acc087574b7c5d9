using System.Windows;
using System.Windows.Controls;
using BrariVan.Toolbar.Login.UI.ViewModels.Password;

namespace BrariVan.Toolbar.Login.UI.Windows
{
    /// <summary>
    /// The step views of LoginWindow; the code only hands a typed password to its step, since a PasswordBox can't be bound.
    /// </summary>
    public partial class LoginStepViews : ResourceDictionary
    {
        public LoginStepViews()
        {
            InitializeComponent();
        }

        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox)sender;
            if (passwordBox.DataContext is PasswordPromptStepViewModel viewModel)
            {
                viewModel.Password = passwordBox.SecurePassword;
            }
        }
    }
}
