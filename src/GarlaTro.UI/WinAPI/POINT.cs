namespace GarlaTro.UI.WinAPI
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Native point in pixels; field order matches the native structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
