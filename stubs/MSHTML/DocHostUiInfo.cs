// Stand-in for the MSHTML browser-hosting interop: DOCHOSTUIINFO, its DOCHOSTUIFLAG values and the
// DOCDOWNLOADCTLFLAG ambient download control values (mshtmhst.h / mshtmdid.h), the ones the host uses.
using System;
using System.Runtime.InteropServices;

namespace MSHTML
{
    [StructLayout(LayoutKind.Sequential)]
    public struct DOCHOSTUIINFO
    {
        public uint cbSize;
        public uint dwFlags;
        public uint dwDoubleClick;
        public IntPtr pchHostCss;
        public IntPtr pchHostNS;
    }

    [Flags]
    public enum DOCHOSTUIFLAG : uint
    {
        NO3DBORDER = 0x4,
        ENABLE_REDIRECT_NOTIFICATION = 0x4000000,
    }

    [Flags]
    public enum DOCDOWNLOADCTLFLAG
    {
        DLIMAGES = 0x10,
        VIDEOS = 0x20,
        BGSOUNDS = 0x40,
    }
}
