namespace GarlaTro.Magneto.UI.Magnetism
{
    using System;
    using System.Runtime.InteropServices;
    using GarlaTro.UI.WinAPI;

    /// <summary>
    /// The native WINDOWPOS a window receives with WM_WINDOWPOSCHANGING and WM_WINDOWPOSCHANGED.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WindowPos
    {
        public IntPtr Handle;

        public IntPtr HandleInsertAfter;

        public int Left;

        public int Top;

        public int Width;

        public int Height;

        public SizingPositioningFlags Flags;
    }
}
