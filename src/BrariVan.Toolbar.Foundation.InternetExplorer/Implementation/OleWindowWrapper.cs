using System;
using BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The browser's IOleWindow: the window the browser object created in the host.
    /// </summary>
    public class OleWindowWrapper : ComObjectWrapper<IOleWindow>
    {
        public OleWindowWrapper(IOleWindow comObject)
            : base(comObject)
        {
        }

        /// <summary>
        /// IntPtr.Zero while the browser has no window.
        /// </summary>
        public IntPtr GetWindow()
        {
            return ComObject != null && ComObject.GetWindow(out var hwnd) == 0 ? hwnd : IntPtr.Zero;
        }
    }
}
