/*
 * Declares the WinINet functions behind InternetSafeHandle. InternetOpen returns the safe handle
 * type directly, so the runtime wraps the native handle as soon as it comes back. SetLastError
 * lets a failed call's error code be read afterwards with Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Proxy.Internet
{
    /// <summary>
    /// WinINet calls behind InternetSafeHandle; the ANSI forms, as option strings are read as ANSI.
    /// </summary>
    internal static class NativeMethods
    {
        internal enum InternetOpenType
        {
            PreConfig = 0,
        }

        /// <summary>
        /// agent, proxyName and proxyBypass are marshalled as ANSI strings because of CharSet.Ansi.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern InternetSafeHandle InternetOpen(string agent, InternetOpenType accessType, string proxyName, string proxyBypass, int flags);

        [DllImport("wininet.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool InternetCloseHandle(IntPtr handle);

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool InternetSetOption(IntPtr handle, InternetOption option, IntPtr buffer, int bufferLength);

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool InternetQueryOption(IntPtr handle, InternetOption option, ref PerConnectionOptionList optionList, ref int bufferLength);
    }
}
