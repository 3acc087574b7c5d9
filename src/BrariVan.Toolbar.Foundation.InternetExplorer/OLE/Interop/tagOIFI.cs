using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// OLE's OLEINPLACEFRAMEINFO, filled by the in-place site's GetWindowContext.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tagOIFI
    {
        public uint cb;
        public int fMDIApp;
        public IntPtr hwndFrame;
        public IntPtr haccel;
        public uint cAccelEntries;
    }
}
