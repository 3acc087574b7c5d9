using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    /// <summary>
    /// Reads the cookies the embedded browser (WinInet) holds for an address, HttpOnly ones included.
    /// </summary>
    public static class WinApis
    {
        internal const int InternetCookieHttpOnly = 0x2000;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

        private const int InternetOptionEndBrowserSession = 42;

        [DllImport("wininet.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool InternetSetOption(IntPtr hInternet, int option, IntPtr buffer, int bufferLength);

        /// <summary>
        /// Ends the WinInet browser session, so its session cookies are dropped.
        /// </summary>
        public static void InternetResetSession()
        {
            InternetSetOption(IntPtr.Zero, InternetOptionEndBrowserSession, IntPtr.Zero, 0);
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetClientRect(IntPtr hWnd, out OLE.Interop.tagRECT lpRect);

        [DllImport("ole32.dll")]
        internal static extern int CreateStreamOnHGlobal(IntPtr hGlobal, [MarshalAs(UnmanagedType.Bool)] bool fDeleteOnRelease,
            out System.Runtime.InteropServices.ComTypes.IStream ppstm);

        /// <summary>
        /// An empty container when WinInet holds no cookie for the address.
        /// </summary>
        public static CookieContainer GetUriCookieContainer(Uri uri)
        {
            var container = new CookieContainer();
            int size = 0;
            if (!InternetGetCookieEx(uri.ToString(), null, null, ref size, InternetCookieHttpOnly, IntPtr.Zero) || size <= 0)
            {
                return container;
            }

            var data = new StringBuilder(size);
            if (InternetGetCookieEx(uri.ToString(), null, data, ref size, InternetCookieHttpOnly, IntPtr.Zero) && data.Length > 0)
            {
                // WinInet gives "a=1; b=2"; SetCookies takes a comma-separated header.
                container.SetCookies(uri, data.ToString().Replace(';', ','));
            }

            return container;
        }
    }
}
