// Stand-in for the browser-hosting interop: the URL moniker services the browser asks its site for
// (urlmon.h: IInternetSecurityManager, IWindowForBindingUI, IHttpSecurity, IAuthenticate) and the
// MSHTML host services (INewWindowManager, IProtectFocus, IHTMLOMWindowServices), by their own interface
// ids and vtable order. IHttpSecurity repeats the IWindowForBindingUI member it starts with.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace MSHTML
{
    [ComImport]
    [Guid("79EAC9EE-BAF9-11CE-8C82-00AA004BA90B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInternetSecurityManager
    {
        [PreserveSig]
        int SetSecuritySite(IntPtr pSite);

        [PreserveSig]
        int GetSecuritySite(out IntPtr pSite);

        [PreserveSig]
        int MapUrlToZone([MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, out uint pdwZone, uint dwFlags);

        [PreserveSig]
        int GetSecurityId([MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, IntPtr pbSecurityId, ref uint pcbSecurityId,
            ref uint dwReserved);

        [PreserveSig]
        int ProcessUrlAction([MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, uint dwAction, IntPtr pPolicy, uint cbPolicy,
            IntPtr pContext, uint cbContext, uint dwFlags, uint dwReserved);

        [PreserveSig]
        int QueryCustomPolicy([MarshalAs(UnmanagedType.LPWStr)] string pwszUrl, ref Guid guidKey, out IntPtr ppPolicy,
            out uint pcbPolicy, IntPtr pContext, uint cbContext, uint dwReserved);

        [PreserveSig]
        int SetZoneMapping(uint dwZone, [MarshalAs(UnmanagedType.LPWStr)] string lpszPattern, uint dwFlags);

        [PreserveSig]
        int GetZoneMappings(uint dwZone, out IEnumString ppenumString, uint dwFlags);
    }

    [ComImport]
    [Guid("79EAC9D5-BAFA-11CE-8C82-00AA004BA90B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWindowForBindingUI
    {
        [PreserveSig]
        int GetWindow(ref Guid rguidReason, ref IntPtr phwnd);
    }

    [ComImport]
    [Guid("79EAC9D7-BAFA-11CE-8C82-00AA004BA90B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHttpSecurity
    {
        [PreserveSig]
        int GetWindow(ref Guid rguidReason, ref IntPtr phwnd);

        [PreserveSig]
        int OnSecurityProblem(uint dwProblem);
    }

    [ComImport]
    [Guid("79EAC9D0-BAF9-11CE-8C82-00AA004BA90B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAuthenticate
    {
        [PreserveSig]
        int Authenticate(ref IntPtr phwnd, ref IntPtr pszUsername, ref IntPtr pszPassword);
    }

    [ComImport]
    [Guid("D2BC4C84-3F72-4A52-A604-7BCBF3982CBB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INewWindowManager
    {
        [PreserveSig]
        int EvaluateNewWindow([MarshalAs(UnmanagedType.LPWStr)] string pszUrl, [MarshalAs(UnmanagedType.LPWStr)] string pszName,
            [MarshalAs(UnmanagedType.LPWStr)] string pszUrlContext, [MarshalAs(UnmanagedType.LPWStr)] string pszFeatures,
            [MarshalAs(UnmanagedType.Bool)] bool fReplace, uint dwFlags, uint dwUserActionTime);
    }

    [ComImport]
    [Guid("D81F90A3-8156-44F7-AD28-5ABB87003274")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProtectFocus
    {
        void AllowFocusChange([MarshalAs(UnmanagedType.Bool)] ref bool pfAllow);
    }

    [ComImport]
    [Guid("3050F5FC-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IHTMLOMWindowServices
    {
        void moveTo(int x, int y);

        void moveBy(int x, int y);

        void resizeTo(int x, int y);

        void resizeBy(int x, int y);
    }
}
