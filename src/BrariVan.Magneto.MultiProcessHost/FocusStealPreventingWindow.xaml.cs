/*
 * Hosts a window that, once its native handle exists, adds the WS_EX_TOOLWINDOW extended style,
 * which keeps it off the taskbar and the Alt+Tab list. Activation and deactivation are only
 * logged. The style change happens once, in OnSourceInitialized, and a failure there is logged as
 * a warning rather than thrown, so the window still opens.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Common.Logging;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Magneto.MultiProcessHost
{
    public partial class FocusStealPreventingWindow
    {
        private static readonly ILog Logger = LogManager.GetLogger<FocusStealPreventingWindow>();

        public FocusStealPreventingWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            try
            {
                var hWnd = new WindowInteropHelper(this).EnsureHandle();
                // The extended style is read as a pointer-sized value and cut to 32 bits, which
                // holds all the bits; the tool-window flag is ORed in so the existing bits stay
                // set.
                uint windowStyle = (uint)WindowsApi.Default.GetWindowLongPtr(hWnd, WindowLongParamIndex.GWL_EXSTYLE);
                windowStyle = windowStyle | (uint)(WindowStyleEx.WS_EX_TOOLWINDOW);
                WindowsApi.Default.SetWindowLongPtr(hWnd, WindowLongParamIndex.GWL_EXSTYLE, new IntPtr(windowStyle));
            }
            catch (Exception ex)
            {
                Logger.Warn("Focus preventing initialization failed", ex);
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            Logger.Info("Layout restore focus steal killer - Activated");
            base.OnActivated(e);
        }

        protected override void OnDeactivated(EventArgs e)
        {
            Logger.Info("Layout restore focus steal killer - Deactivated");
            base.OnDeactivated(e);
        }
    }
}
