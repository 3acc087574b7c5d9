using GarlaTro.UI.Windows;

namespace GarlaTro.UI.Contracts.Windows
{
    /// <summary>
    /// A service that detects a user's intention to close all windows: CTRL+ALT+F4, ALT+F4 
    /// and shutown the app through a task bar icon. 
    /// </summary>
    /// <remarks>
    /// It registers windows in page and post-page processing and if one of the groups of windows 
    /// is detected to be closed by the user, the group is ignored by the ALT+F4 handler (see 
    /// <see cref="IWindowInteropHelper"/>).
    /// </remarks>
    public interface ICloseAllWindowsActionDetector
    {
        /// <summary>
        /// Only registered windows are watched for the close-all gesture; unregister them when they
        /// close.
        /// </summary>
        void Register(IWindow windowToMonitor);

        void UnRegister(IWindow windowToMonitor);

        /// <summary>
        /// Hook for raw window messages; the bool tells whether the message was handled.
        /// </summary>
        bool HandleWindowMessage(System.IntPtr hWnd, int msg, System.IntPtr wParam, System.IntPtr lParam);
    }
}
