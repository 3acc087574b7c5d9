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
