/*
 * Wraps one window so that dialogs can be shown with it as their owner, and so that it can be
 * activated, brought to front or centred. Show and ShowDialog hand the view model and this context
 * to the dialog service. The constructor hooks the window's Closed event and turns it into the
 * context's own parameterless Closed event.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI.ScreenManagement;
using BrariVan.Toolbar.Foundation.UI.Windows;
using Rectangle = System.Drawing.Rectangle;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
    internal class WindowContext : IWindowContext
    {
        private static readonly ILog Log = LogManager.GetLogger<WindowContext>();
        private readonly IDialogService _dialogService;
        private readonly IScreenService _screenService;

        public WindowContext(IDialogService dialogService, IScreenService screenService, IWindow window)
        {
            _dialogService = dialogService;
            _screenService = screenService;
            Window = window;
            // The handler is declared before it is assigned so the lambda can unsubscribe itself,
            // which means Closed is raised only on the first close.
            EventHandler onClosed = null;
            onClosed = (x, y) =>
            {
                Window.Closed -= onClosed;
                Closed();
            };

            Window.Closed += onClosed;
        }

        /// <summary>
        /// It starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event Action Closed = () => { };

        public async Task<bool?> ShowDialog(IDialogViewModel viewModel, CancellationToken cancellationToken)
        {
            Log.DebugFormat("Show dialog {0}", viewModel);
            return await _dialogService.ShowDialog(viewModel, this, cancellationToken);
        }

        public async Task Show(IDialogViewModel viewModel, WindowStartupLocation? windowStartupLocation)
        {
            Log.DebugFormat("Show {0}", viewModel);
            await _dialogService.Show(viewModel, this, windowStartupLocation);
        }

        public void ActivateWindow()
        {
            Log.DebugFormat("Activate window {0}", Window);
            Window.Activate();
        }

        public void BringToFrontAndCenterOnActiveScreen()
        {
            Log.DebugFormat("Center window on active screen - {0}", Window);
            Window.BringToFront();
            // The target screen is the one containing the mouse cursor.
            var screen = _screenService.GetScreenWithMouseCursor();
            _screenService.CentreWpfWindowOnScreen(Window, screen);
        }

        public Rectangle BringToFrontAndCenter(Rectangle workingArea)
        {
            var window = Window;
            window.BringToFront();
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            // This centres the window within the given area. For a 1920 by 1080 area at 0,0 and an
            // 800 by 600 window, Left is 560 and Top is 240, and the returned rectangle truncates
            // these values to integers.
            window.Left = ((workingArea.Width - window.Width) / 2) + workingArea.Left;
            window.Top = ((workingArea.Height - window.Height) / 2) + workingArea.Top;
            return new Rectangle((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);
        }

        public IWindow Window { get; }

        /// <summary>
        /// Gets the handle of the window of this context.
        /// </summary>
        public IntPtr GetHandle() => Window.GetHandle();

        public void BringToFront()
        {
            Log.DebugFormat("Bring to front - {0}", Window);
            Window.BringToFront();
        }
    }
}
