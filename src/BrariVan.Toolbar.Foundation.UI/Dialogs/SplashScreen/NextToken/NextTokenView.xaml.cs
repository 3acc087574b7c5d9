using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NextToken
{
    /// <summary>
    /// A PasswordBox's password can't be bound, so each change is handed to the view model here.
    /// </summary>
    public partial class NextTokenView : UserControl
    {
        public NextTokenView()
        {
            InitializeComponent();
        }

        private void NextTokenBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is INextTokenViewModel viewModel)
            {
                viewModel.NextToken = NextTokenBox.SecurePassword;
            }
        }
    }
}
