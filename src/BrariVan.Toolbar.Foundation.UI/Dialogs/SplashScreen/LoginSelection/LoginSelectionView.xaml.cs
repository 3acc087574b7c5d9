/*
 * Code-behind for the login type selection view; it only loads the markup and has no logic of its
 * own.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginSelection;

/// <summary>
/// Interaction logic for LoginSelectionView.xaml
/// </summary>
public partial class LoginSelectionView
{
    public LoginSelectionView()
    {
        InitializeComponent();
    }
}
