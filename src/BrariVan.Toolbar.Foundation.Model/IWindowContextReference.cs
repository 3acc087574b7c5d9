/*
 * Gives a window's native handle, brings the window to the front, and raises Closed.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model
{
    public interface IWindowContextReference
    {
        IntPtr GetHandle();
        void BringToFront();
        event Action Closed;
    }
}
