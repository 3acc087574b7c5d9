/*
 * Hosts a COM web browser object inside a WPF window. The constructor creates the browser object,
 * but the object only learns of its native window once WPF has created it in OnSourceInitialized.
 * From then on, keyboard messages on the thread are first offered to the browser through a
 * thread-wide message filter, and moves and size changes are passed on to it. Closing or disposing
 * the window removes the filter and disposes the browser object.
 */
using System;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop;

namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    internal sealed class IEBrowserWindow : Window, IHandleHolder, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<IEBrowserWindow>();

        public IEBrowserWindow()
        {
            // At this point the window is handed over as its IHandleHolder while Handle is still
            // unset and IsHandleCreated is false.
            BrowserObject = ComWebBrowser.Create(this);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The native handle only exists from here on, which is why the browser setup below
            // runs here and not in the constructor.
            IsHandleCreated = true;
            Handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // ComponentDispatcher.ThreadFilterMessage sees every message of this thread's loop,
            // not just this window's. That is why it is removed again in OnClosed and Dispose.
            System.Windows.Interop.ComponentDispatcher.ThreadFilterMessage += FilterMessage;
            BrowserObject.RegisterAsBrowser = true;
            BrowserObject.Silent = true;
            BrowserObject.WindowHandleCreated("about:blank");
            
            base.OnSourceInitialized(e);
        }

        private void FilterMessage(ref System.Windows.Interop.MSG msg, ref Boolean handled)
        {
            // Any exception from the COM calls is logged and swallowed, so it never escapes into
            // the dispatcher's message loop.
            try
            {
                // 0x100 to 0x109 is the Win32 keyboard message range (WM_KEYDOWN through
                // WM_UNICHAR). Only these messages are offered to the browser as accelerators; all
                // others go straight to WPF.
                if (msg.message >= 0x100 && msg.message <= 0x109)
                {
                    var message = new tagMSG() { hwnd = msg.hwnd, message = msg.message, wParam = msg.wParam, lParam = msg.lParam };
                    var app = BrowserObject.WebBrowserObject as IOleInPlaceActiveObject;
                    // TranslateAccelerator returns 0 (S_OK) when the control consumed the key.
                    // Setting handled then stops WPF from processing it a second time. Any other
                    // result, or a browser object without IOleInPlaceActiveObject, leaves the
                    // message to WPF.
                    if (app != null && app.TranslateAccelerator(ref message) == 0)
                    {
                        Log.TraceFormat("Message handled by browser COM object");
                        handled = true;
                    }

                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while handling message", ex);
            }
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            // The browser object is told to re-fit on both moves and size changes.
            BrowserObject.HandleResize();
            base.OnLocationChanged(e);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            BrowserObject.HandleResize();
            base.OnRenderSizeChanged(sizeInfo);
        }

        public Boolean IsHandleCreated { get; private set; }
        public System.IntPtr Handle { get; private set; }
        public IComWebBrowser BrowserObject { get; private set; }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // The thread-wide filter is removed before the browser object is disposed, so no more
            // messages reach a disposed object.
            System.Windows.Interop.ComponentDispatcher.ThreadFilterMessage -= FilterMessage;
            BrowserObject.Dispose();
        }

        /// <summary>
        /// Runs the same cleanup as OnClosed, for owners that dispose the window without closing
        /// it.
        /// </summary>
        public void Dispose()
        {
            System.Windows.Interop.ComponentDispatcher.ThreadFilterMessage -= FilterMessage;
            BrowserObject.Dispose();
        }
    }
}
