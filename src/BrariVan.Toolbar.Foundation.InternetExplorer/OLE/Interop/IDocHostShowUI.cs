/*
 * Declares IDocHostShowUI for COM interop, so a host object can be given to MSHTML to take over
 * its message boxes and help. Each member is PreserveSig, so an implementation returns its HRESULT
 * as the int result, and the strings cross as wide-character pointers. ShowMessage's lpResult is
 * by ref so the implementation can write back the button result.
 */
using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// MSHTML's IDocHostShowUI (mshtmhst.h); declared beside the OLE types its members take.
    /// </summary>
    [ComImport]
    [Guid("C4D244B0-D43E-11CF-893B-00AA00BDCE1A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDocHostShowUI
    {
        [PreserveSig]
        int ShowMessage(
            IntPtr hwnd, [MarshalAs(UnmanagedType.LPWStr)] string lpstrText, [MarshalAs(UnmanagedType.LPWStr)] string lpstrCaption,
            uint dwType, [MarshalAs(UnmanagedType.LPWStr)] string lpstrHelpFile, uint dwHelpContext, ref int lpResult);

        [PreserveSig]
        int ShowHelp(
            IntPtr hwnd, [MarshalAs(UnmanagedType.LPWStr)] string pszHelpFile, uint uCommand, uint dwData, tagPOINT ptMouse,
            [MarshalAs(UnmanagedType.IDispatch)] object pDispatchObjectHit);
    }
}
