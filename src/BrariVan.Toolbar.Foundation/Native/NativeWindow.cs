using System;
using System.Collections.Generic;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Toolbar.Foundation.Native
{
    /// <summary>
    /// A native window known by its handle.
    /// </summary>
    public sealed class NativeWindow
    {
        public NativeWindow(IntPtr hwnd)
        {
            Hwnd = hwnd;
        }

        public IntPtr Hwnd { get; }

        private const int GWL_STYLE = -16;

        /// <summary>
        /// The window's style bits (GWL_STYLE).
        /// </summary>
        public WindowStyles Styles
        {
            get { return (WindowStyles)(uint)GarlaTro.UI.Internal.NativeMethods.GetWindowLong32(Hwnd, GWL_STYLE); }
            set { GarlaTro.UI.Internal.NativeMethods.SetWindowLong32(Hwnd, GWL_STYLE, (int)(uint)value); }
        }

        public void SetParent(IntPtr parentHwnd)
        {
            WindowsAPI.SetParent(Hwnd, parentHwnd);
        }

        /// <summary>
        /// Fills the parent's client area with this window; a window without a parent is left as
        /// it is.
        /// </summary>
        public void AdjustSizeWithParent()
        {
            var parent = WindowsAPI.GetParent(Hwnd);
            var rect = new RECT();
            if (parent == IntPtr.Zero || !WindowsAPI.GetClientRect(parent, ref rect))
            {
                return;
            }

            WindowsAPI.MoveWindow(Hwnd, 0, 0, rect.Right - rect.Left, rect.Bottom - rect.Top, true);
        }

        /// <summary>
        /// The windows whose parent is this one; their own children are left out.
        /// </summary>
        public IEnumerable<NativeWindow> GetDirectChildren()
        {
            var children = new List<NativeWindow>();
            WindowsAPI.EnumChildWindows(Hwnd, (child, _) =>
            {
                if (WindowsAPI.GetParent(child) == Hwnd)
                {
                    children.Add(new NativeWindow(child));
                }
                return true;
            }, IntPtr.Zero);
            return children;
        }
    }
}
