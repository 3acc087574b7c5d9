using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.Proxy
{
    public partial class ProxySettingsView : UserControl
    {
        public ProxySettingsView()
        {
            // InitializeComponent loads the XAML for this view and must run before any of its
            // named elements are touched.
            InitializeComponent();
        }

        /// <summary>
        /// A PasswordBox's password can't be bound, so each change is handed to the view model here.
        /// </summary>
        private void PasswordBox_OnPasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is IProxySettingsDialogViewModel viewModel)
            {
                viewModel.Password = ProxyPasswordBox.SecurePassword;
            }
        }
    }
}
