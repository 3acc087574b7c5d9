/*
 * P/Invoke wrappers over winhttp.dll for finding the proxy for a URL. Open creates a session
 * handle that SafeInternetHandle closes. GetProxyForUrl asks WinHTTP for one URL's proxy with the
 * given auto-proxy options, and GetIEProxyConfigForCurrentUser reads the current user's proxy
 * settings. Native results arrive in structs holding raw string pointers, which TakeString copies
 * into managed strings and frees, so the public structs carry only the copies.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.WinHTTP
{
    /// <summary>
    /// WinHTTP calls used to find the proxy for a URL (winhttp.dll). Each wrapper throws a
    /// Win32Exception when the call fails; strings returned by WinHTTP are copied and freed here.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Values are WinHTTP's access-type constants and reach native code unchanged, so they must
        /// not be renumbered.
        /// </summary>
        public enum AccessType
        {
            DefaultProxy = 0,
            NoProxy = 1,
            NamedProxy = 3,
            AutomaticProxy = 4
        }

        /// <summary>
        /// Bits combined into AutoProxyOptions.Flags; the values are WinHTTP's and must keep their
        /// bits.
        /// </summary>
        [Flags]
        public enum AutoProxyFlags
        {
            AutoDetect = 0x00000001,
            AutoProxyConfigUrl = 0x00000002,
            RunInProcess = 0x00010000,
            RunOutProcessOnly = 0x00020000
        }

        /// <summary>
        /// Which discovery methods auto-detection uses; Dhcp and DnsA can be combined to try both.
        /// </summary>
        [Flags]
        public enum AutoDetectType
        {
            None = 0,
            Dhcp = 0x00000001,
            DnsA = 0x00000002
        }

        /// <summary>
        /// Mirrors WinHTTP's auto-proxy options struct field for field; the reserved fields hold
        /// the native layout, so no field may be reordered, removed or retyped.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct AutoProxyOptions
        {
            public AutoProxyFlags Flags;
            public AutoDetectType AutoDetectFlags;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string AutoConfigUrl;
            private IntPtr _reserved1;
            private int _reserved2;
            [MarshalAs(UnmanagedType.Bool)]
            public bool AutoLogonIfChallenged;
        }

        /// <summary>
        /// Managed copy of the proxy result; its strings are already copied and their native memory
        /// freed, so it owns nothing native.
        /// </summary>
        public struct ProxyInfo
        {
            public AccessType AccessType;
            public string Proxy;
            public string ProxyBypass;

            public override string ToString()
            {
                return $"AccessType {AccessType}, Proxy {Proxy}, ProxyBypass {ProxyBypass}";
            }
        }

        public struct CurrentUserIEProxyConfigiration
        {
            public bool AutoDetect;
            public string AutoConfigUrl;
            public string Proxy;
            public string ProxyBypass;
        }

        /// <summary>
        /// Owns a WinHTTP handle: zero counts as invalid, and ReleaseHandle closes the handle with
        /// WinHttpCloseHandle when the SafeHandle is disposed or finalized.
        /// </summary>
        public sealed class SafeInternetHandle : SafeHandle
        {
            public SafeInternetHandle() : base(IntPtr.Zero, true)
            {
            }

            public override bool IsInvalid => handle == IntPtr.Zero;

            protected override bool ReleaseHandle()
            {
                return WinHttpCloseHandle(handle);
            }
        }

        /// <summary>
        /// Native layout of the proxy result; the strings stay as pointers because WinHTTP
        /// allocates them, and TakeString frees them with GlobalFree after copying.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NativeProxyInfo
        {
            public AccessType AccessType;
            public IntPtr Proxy;
            public IntPtr ProxyBypass;
        }

        /// <summary>
        /// Like NativeProxyInfo: the three strings arrive as pointers that must be copied and
        /// freed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NativeIEProxyConfig
        {
            [MarshalAs(UnmanagedType.Bool)]
            public bool AutoDetect;
            public IntPtr AutoConfigUrl;
            public IntPtr Proxy;
            public IntPtr ProxyBypass;
        }

        public static SafeInternetHandle Open(string userAgent, AccessType accessType, string proxyName, string proxyBypass, int flags)
        {
            var session = WinHttpOpen(userAgent, accessType, proxyName, proxyBypass, flags);
            // A failed WinHttpOpen gives a zero handle, which IsInvalid reports; the error code is
            // available because the import sets SetLastError.
            if (session.IsInvalid)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return session;
        }

        public static ProxyInfo GetProxyForUrl(SafeInternetHandle session, string url, ref AutoProxyOptions options)
        {
            NativeProxyInfo nativeInfo;
            // options goes by ref because the native function takes a pointer to the struct.
            if (!WinHttpGetProxyForUrl(session, url, ref options, out nativeInfo))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return new ProxyInfo
            {
                AccessType = nativeInfo.AccessType,
                Proxy = TakeString(nativeInfo.Proxy),
                ProxyBypass = TakeString(nativeInfo.ProxyBypass)
            };
        }

        public static CurrentUserIEProxyConfigiration GetIEProxyConfigForCurrentUser()
        {
            NativeIEProxyConfig nativeConfig;
            if (!WinHttpGetIEProxyConfigForCurrentUser(out nativeConfig))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            // Each of the three strings is copied and freed, and a string WinHTTP did not give
            // stays null.
            return new CurrentUserIEProxyConfigiration
            {
                AutoDetect = nativeConfig.AutoDetect,
                AutoConfigUrl = TakeString(nativeConfig.AutoConfigUrl),
                Proxy = TakeString(nativeConfig.Proxy),
                ProxyBypass = TakeString(nativeConfig.ProxyBypass)
            };
        }

        /// <summary>
        /// Copies a string WinHTTP allocated with GlobalAlloc and frees it.
        /// </summary>
        private static string TakeString(IntPtr pointer)
        {
            if (pointer == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                // Reads up to the terminating null character of the native string.
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                // In finally so the native string is freed even if copying throws.
                GlobalFree(pointer);
            }
        }

        [DllImport("winhttp.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern SafeInternetHandle WinHttpOpen(string userAgent, AccessType accessType, string proxyName, string proxyBypass, int flags);

        [DllImport("winhttp.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool WinHttpGetProxyForUrl(SafeInternetHandle session, string url, ref AutoProxyOptions options, out NativeProxyInfo proxyInfo);

        [DllImport("winhttp.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool WinHttpGetIEProxyConfigForCurrentUser(out NativeIEProxyConfig config);

        [DllImport("winhttp.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool WinHttpCloseHandle(IntPtr handle);

        /// <summary>
        /// Frees the strings WinHTTP returned; called only from TakeString.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalFree(IntPtr memory);
    }
}
