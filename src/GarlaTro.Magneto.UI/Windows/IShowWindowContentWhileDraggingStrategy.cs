/*
 * Uses a Win32 window-procedure signature; handled is passed by reference so the implementation
 * can mark a message as consumed.
 */
using System;

namespace GarlaTro.Magneto.UI.Windows
{
    internal interface IShowWindowContentWhileDraggingStrategy
    {
        void WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);
    }
}
