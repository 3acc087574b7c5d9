using System;
using System.Collections.Generic;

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
