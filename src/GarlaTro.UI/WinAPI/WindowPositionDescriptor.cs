namespace GarlaTro.UI.WinAPI
{
    using System;

    /// <summary>
    /// One window's entry in a batched position change: the window, the window it is placed after
    /// in Z-order, its bounds and the sizing and positioning flags.
    /// </summary>
    public struct WindowPositionDescriptor
    {
        public WindowPositionDescriptor(IntPtr handle, IntPtr handleInsertAfter, RECT rectangle, SizingPositioningFlags flags)
        {
            Handle = handle;
            HandleInsertAfter = handleInsertAfter;
            Rectangle = rectangle;
            Flags = flags;
        }

        public IntPtr Handle { get; }

        public IntPtr HandleInsertAfter { get; }

        public RECT Rectangle { get; }

        public SizingPositioningFlags Flags { get; }
    }
}
