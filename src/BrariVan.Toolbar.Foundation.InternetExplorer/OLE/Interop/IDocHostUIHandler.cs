/*
 * Declares IDocHostUIHandler for COM interop. Calls go by vtable slot, not by name, so moving or
 * removing a member would shift every later slot and route the browser's calls to the wrong
 * method. Every member is PreserveSig, so an implementation returns its HRESULT directly and can
 * answer with codes such as S_FALSE without throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// MSHTML's IDocHostUIHandler (mshtmhst.h, vtable order kept); declared beside the OLE types its
    /// members take.
    /// </summary>
    [ComImport]
    [Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDocHostUIHandler
    {
        [PreserveSig]
        int ShowContextMenu(uint id, ref tagPOINT point, [MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved,
            [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);

        /// <summary>
        /// DOCHOSTUIINFO is passed by ref, so the implementation fills in the caller's structure in
        /// place.
        /// </summary>
        [PreserveSig]
        int GetHostInfo(ref DOCHOSTUIINFO info);

        [PreserveSig]
        int ShowUI(int dwID, IOleInPlaceActiveObject activeObject, IOleCommandTarget commandTarget, IOleInPlaceFrame frame,
            IOleInPlaceUIWindow doc);

        [PreserveSig]
        int HideUI();

        [PreserveSig]
        int UpdateUI();

        [PreserveSig]
        int EnableModeless([MarshalAs(UnmanagedType.Bool)] bool fEnable);

        [PreserveSig]
        int OnDocWindowActivate([MarshalAs(UnmanagedType.Bool)] bool fActivate);

        [PreserveSig]
        int OnFrameWindowActivate([MarshalAs(UnmanagedType.Bool)] bool fActivate);

        [PreserveSig]
        int ResizeBorder(ref tagRECT rect, IOleInPlaceUIWindow doc, [MarshalAs(UnmanagedType.Bool)] bool fFrameWindow);

        [PreserveSig]
        int TranslateAccelerator(ref tagMSG msg, ref Guid group, uint nCmdID);

        /// <summary>
        /// The out strings here and in TranslateUrl are marshalled as LPWStr, so a null out value
        /// goes back as a null pointer.
        /// </summary>
        [PreserveSig]
        int GetOptionKeyPath([MarshalAs(UnmanagedType.LPWStr)] out string pbstrKey, uint dw);

        [PreserveSig]
        int GetDropTarget(IDropTarget pDropTarget, out IDropTarget ppDropTarget);

        /// <summary>
        /// The out object is marshalled as IDispatch, which is what script reaches as
        /// window.external.
        /// </summary>
        [PreserveSig]
        int GetExternal([MarshalAs(UnmanagedType.IDispatch)] out object ppDispatch);

        [PreserveSig]
        int TranslateUrl(uint dwTranslate, [MarshalAs(UnmanagedType.LPWStr)] string strURLIn,
            [MarshalAs(UnmanagedType.LPWStr)] out string pstrURLOut);

        [PreserveSig]
        int FilterDataObject(IDataObject pDO, out IDataObject ppDORet);
    }
}
