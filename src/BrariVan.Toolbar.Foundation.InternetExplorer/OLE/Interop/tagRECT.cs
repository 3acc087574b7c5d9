using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// The Win32 RECT structure as OLE interfaces take it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tagRECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public tagRECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
