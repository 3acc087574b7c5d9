/*
 * Wraps the embedded browser in a WPF HwndHost. The constructor creates the browser.
 * BuildWindowCore makes a plain child window under the WPF parent and hands it to the browser.
 * Layout size changes are passed on as resize requests, and DestroyWindowCore disposes the browser
 * before destroying the window. Handle and IsHandleCreated are what the browser side reads through
 * IHandleHolder, so both are set before WindowHandleCreated runs.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    /// <summary>
    /// Hosts the embedded browser (ComWebBrowser) in a WPF element: a child window is made for it
    /// when the element is placed, and the browser follows the element's size.
    /// </summary>
    public class IEBrowserHwndHost : HwndHost, IHandleHolder
    {
        /// <summary>
        /// Window styles for the child: a visible child of the WPF parent whose own painting skips
        /// any child windows placed inside it, such as the browser's.
        /// </summary>
        private const int WsChild = 0x40000000;
        private const int WsVisible = 0x10000000;
        private const int WsClipChildren = 0x02000000;

        public IEBrowserHwndHost()
        {
            // Created before any window exists, so BrowserInstance can be used right after
            // construction; the browser is given this host as the holder of its window handle.
            BrowserInstance = ComWebBrowser.Create(this);
        }

        public IComWebBrowser BrowserInstance { get; }

        public bool IsHandleCreated { get; private set; }

        /// <summary>
        /// Hides HwndHost.Handle so that IHandleHolder reads this value. It stays IntPtr.Zero until
        /// BuildWindowCore sets it.
        /// </summary>
        public new IntPtr Handle { get; private set; }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // Width and height are clamped to at least 1 because the element may not be laid out
            // yet; for example, an ActualWidth of 0 and an ActualHeight of 0 give a 1 x 1 window.
            // Real sizes arrive later through OnRenderSizeChanged.
            Handle = CreateWindowEx(0, "static", string.Empty, WsChild | WsVisible | WsClipChildren,
                0, 0, (int)Math.Max(ActualWidth, 1), (int)Math.Max(ActualHeight, 1), hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            IsHandleCreated = true;
            // Handle and IsHandleCreated are already set at this point. Silent is set before the
            // first navigation to about:blank, so it already applies to that page.
            BrowserInstance.Silent = true;
            BrowserInstance.WindowHandleCreated("about:blank");
            return new HandleRef(this, Handle);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            BrowserInstance.HandleResize();
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // The browser is disposed while its window still exists; only then is the window
            // destroyed and the flag cleared.
            BrowserInstance.Dispose();
            DestroyWindow(hwnd.Handle);
            IsHandleCreated = false;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style,
            int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DestroyWindow(IntPtr hwnd);
    }
}
