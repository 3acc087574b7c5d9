/*
 * Code-behind for the login error view. Once loaded, it looks up its hosting window and asks it to
 * flash, doing nothing when the view is not inside a window.
 */
using System.Windows;
using System.Windows.Controls;
using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginError;

/// <summary>
/// Interaction logic for LoginErrorView.xaml
/// </summary>
public partial class LoginErrorView : UserControl
{
    public LoginErrorView()
    {
        InitializeComponent();

        Loaded += (sender, args) => FlashWindow();
    }
    
    private void FlashWindow()
    {
        var window = Window.GetWindow(this);
        window?.FlashWindow(1);
    }
}
