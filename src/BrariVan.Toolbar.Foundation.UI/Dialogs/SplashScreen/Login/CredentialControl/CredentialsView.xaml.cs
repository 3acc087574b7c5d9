using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;

/// <summary>
/// Interaction logic for CredentialsView.xaml
/// </summary>
public partial class CredentialsView
{
    public CredentialsView()
    {
        InitializeComponent();
        Loaded += OnLoaded;
        DataContextChanged += OnDataContextChanged;
    }

    /// <summary>
    /// A PasswordBox's password can't be bound: each change goes to the view model, and the box is
    /// emptied when the view model clears its password (ClearPassword sets it to null).
    /// </summary>
    private void PasswordTextBox_OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        if (DataContext is ICredentialControlViewModel viewModel)
        {
            viewModel.Password = PasswordTextBox.SecurePassword;
        }
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is ICredentialControlViewModel oldViewModel)
        {
            oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }
        if (e.NewValue is ICredentialControlViewModel newViewModel)
        {
            newViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }
    }

    private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ICredentialControlViewModel.Password) && ((ICredentialControlViewModel)sender).Password == null)
        {
            Dispatcher.Invoke(() => PasswordTextBox.Clear());
        }
    }

    /// <summary>
    /// Focus is set on Loaded because controls cannot take focus before they are in the visual
    /// tree.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SetFocusWhenControlIsLoaded();
    }

    private void SetFocusWhenControlIsLoaded()
    {
        // A hard cast: a DataContext of any other type, such as the stub, throws here. A null
        // DataContext falls through to the user-name field.
        var credentialsViewModel = (CredentialControlViewModel)DataContext;
        // A known user name sends focus to the password box. Otherwise the user starts with the
        // name.
        if (string.IsNullOrEmpty(credentialsViewModel?.UserName))
        {
            UserNameTextBox.Focus();
            return;
        }

        PasswordTextBox.Focus();
    }
}
