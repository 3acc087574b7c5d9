/*
 * Code-behind for the web login view. It hands its embedded browser host to the view model's
 * browser content and flashes the parent window when the view model asks. The parent window is
 * cached when the view loads and looked up directly if that has not happened yet. The FlashWindow
 * subscription follows the data context, moving from the old context to the new one on each
 * change.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin
{
    /// <summary>
    /// Interaction logic for WebLoginView.xaml
    /// </summary>
    public partial class WebLoginView : UserControl
    {
        private static readonly ILog Log = LogManager.GetLogger<WebLoginView>();
        private Window _parentWindow;

        public WebLoginView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The sign-in page runs in this view's browser host: the view model's browser area drives it.
            if (dependencyPropertyChangedEventArgs.NewValue is IWebLoginViewModel { BrowserContent: { } browserContent })
            {
                browserContent.Browser = BrowserHost.BrowserInstance;
            }

            var oldContext = dependencyPropertyChangedEventArgs.OldValue as IFlashWindowSender;
            var newContext = dependencyPropertyChangedEventArgs.NewValue as IFlashWindowSender;

            if (oldContext != null)
            {
                // Detaching from the old context stops a replaced view model from still flashing
                // this view's window.
                oldContext.FlashWindow -= DataContextOnFlashWindow;
            }

            if (newContext != null)
            {
                newContext.FlashWindow += DataContextOnFlashWindow;
            }
        }

        private void DataContextOnFlashWindow()
        {
            var window = _parentWindow ?? Window.GetWindow(this);
            if (window == null)
            {
                return;
            }

            bool isPopUpActive = window.OwnedWindows.OfType<Window>().Any(x => x.IsActive);

            // Flashing is skipped when the window, or any window it owns such as a popup, is
            // already active, so attention is drawn only to an inactive window.
            if (!window.IsActive && !isPopUpActive)
            {
                window.FlashWindow(1);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Log.DebugFormat("Loaded");
            _parentWindow = Window.GetWindow(this);
        }
    }
}
