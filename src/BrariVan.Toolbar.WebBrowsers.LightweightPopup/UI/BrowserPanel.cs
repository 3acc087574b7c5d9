using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using BrariVan.Toolbar.Foundation.Native;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI
{
    /// <summary>
    /// Shows the browser's native window inside the panel: the window is made a child of the
    /// panel's host window. The browser owns the window, so the panel never destroys it.
    /// </summary>
    public class BrowserPanel : HwndHost
    {
        private readonly IntPtr _browserHandle;

        public BrowserPanel(IntPtr browserHandle)
        {
            _browserHandle = browserHandle;
        }

        /// <summary>
        /// Tells the hosted window that the window around it moved.
        /// </summary>
        public void OnWindowLocationChanged()
        {
            WindowsAPI.PostMessage(_browserHandle, Msg.WM_MOVE, 0, 0);
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            WindowsAPI.SetParent(_browserHandle, hwndParent.Handle);
            return new HandleRef(this, _browserHandle);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            WindowsAPI.SetParent(hwnd.Handle, IntPtr.Zero);
        }
    }
}
