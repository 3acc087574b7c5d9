/*
 * Flashes the hosting window once the login view has loaded, provided the view sits inside a
 * Window.
 */
using System.Windows;
using System.Windows.Controls;
using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView
    {
        public LoginView()
        {
            InitializeComponent();
            // The handler is never removed, and Loaded can be raised again when the view re-enters
            // the visual tree, flashing each time.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            FlashWindow();
        }

        private void FlashWindow()
        {
            var window = Window.GetWindow(this);

            if (window == null)
            {
                return;
            }

            window.FlashWindow();
        }
    }
}
