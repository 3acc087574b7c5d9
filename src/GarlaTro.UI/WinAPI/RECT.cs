namespace GarlaTro.UI.WinAPI
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Native rectangle given by its edges in pixels; field order matches the native structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Width { get { return Right - Left; } }

        public int Height { get { return Bottom - Top; } }
    }
}
