/*
 * Carries the native window handle that received focus to focus-change event handlers.
 */
using System;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal sealed class FocusChangeEventArgs : EventArgs
    {
        public FocusChangeEventArgs(IntPtr gotFocusWinHandle)
        {
            this.GotFocusWinHandle = gotFocusWinHandle;
        }

        public IntPtr GotFocusWinHandle { get; private set; }
    }
}
