/*
 * Shows a window invisibly so an asynchronous initialization step can run against a live window,
 * then hides it again. The window's placement, size and chrome are saved and swapped for an
 * off-screen, zero-size, borderless, non-activating state before Show. The step is awaited with a
 * timeout from the timed task factory. The saved values are then restored in a finally block. The
 * method must run on the main thread.
 */
using BrariVan.Toolbar.Foundation.Threading;
using System;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    internal class WindowService : IWindowService
    {
        private static readonly ILog Log = LogManager.GetLogger<WindowService>();
        private readonly ITimedTaskFactory _timedTaskFactory;

        public WindowService(ITimedTaskFactory timedTaskFactory)
        {
            _timedTaskFactory = timedTaskFactory;
        }
        public async Task HideAndInitialize<T>(T window, Func<T, Task> initializationFunc, TimeSpan timeout, System.Threading.CancellationToken cancellationToken = default)
            where T : IWindow
        {
            // Setting window properties and calling Show need the UI thread, so any other caller
            // is rejected up front.
            ThreadContext.EnsureMain();
            // Every value overwritten below is captured first, so the finally block can put back
            // exactly what the caller had.
            var startupLocation = window.WindowStartupLocation;
            var left = window.Left;
            var top = window.Top;
            var width = window.Width;
            var height = window.Height;
            var windowStyle = window.WindowStyle;
            var showInTaskBar = window.ShowInTaskbar;
            var showActivated = window.ShowActivated;
            var resizeMode = window.ResizeMode;

            Log.DebugFormat("Hiding window for initialization");

            // Manual placement at -1000,-1000 with zero size and no border keeps the shown window
            // off screen. No taskbar entry and no activation stop it from appearing or taking
            // focus.
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = -1000d;
            window.Top = -1000d;
            window.Width = 0d;
            window.Height = 0d;
            window.WindowStyle = WindowStyle.None;
            window.ShowInTaskbar = false;
            window.ShowActivated = false;
            window.ResizeMode = ResizeMode.NoResize;
            window.Show();

            Log.DebugFormat("Awaiting while window is initialized");
            try
            {
                // The initialization function is called inside the try, so even a synchronous
                // throw from it still reaches the restore. A false result from TimeoutAfter is
                // only logged, and execution continues.
                if (!await _timedTaskFactory.TimeoutAfter(initializationFunc(window), timeout, cancellationToken))
                    Log.WarnFormat("Windows initialization task not completed in {0}, showing window anyway and continuing",
                        timeout);
            }
            finally
            {
                Log.DebugFormat("Showing window");
                // The window is hidden before restoring, so it ends hidden with its original
                // settings. Showing it is left to the caller.
                window.Hide();
                window.WindowStartupLocation = startupLocation;
                window.Left = left;
                window.Top = top;
                window.Width = width;
                window.Height = height;
                window.WindowStyle = windowStyle;
                window.ShowInTaskbar = showInTaskBar;
                window.ShowActivated = showActivated;
                window.ResizeMode = resizeMode;
            }

        }
    }
}
