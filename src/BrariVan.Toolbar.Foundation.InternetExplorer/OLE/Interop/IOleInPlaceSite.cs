/*
 * Declares IOleInPlaceSite, which OleInPlaceSite implements and the browser calls during in-place
 * activation. GetWindowContext hands back the frame and document window through out parameters and
 * fills the three structures the caller supplies by ref. GetWindow takes ref here, where
 * IOleWindow uses out; both marshal as a pointer to an HWND, so the native call is the same.
 */
using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// OLE's IOleInPlaceSite, with the IOleWindow members it starts with (vtable order kept).
    /// </summary>
    [ComImport]
    [Guid("00000119-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleInPlaceSite
    {
        [PreserveSig]
        int GetWindow(ref IntPtr phwnd);

        [PreserveSig]
        int ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);

        [PreserveSig]
        int CanInPlaceActivate();

        [PreserveSig]
        int OnInPlaceActivate();

        [PreserveSig]
        int OnUIActivate();

        [PreserveSig]
        int GetWindowContext(
            out IOleInPlaceFrame ppFrame, out IOleInPlaceUIWindow ppDoc,
            ref tagRECT lprcPosRect, ref tagRECT lprcClipRect, ref tagOIFI lpFrameInfo);

        [PreserveSig]
        int Scroll(ref tagSIZE scrollExtent);

        [PreserveSig]
        int OnUIDeactivate([MarshalAs(UnmanagedType.Bool)] bool fUndoable);

        [PreserveSig]
        int OnInPlaceDeactivate();

        [PreserveSig]
        int DiscardUndoState();

        [PreserveSig]
        int DeactivateAndUndo();

        [PreserveSig]
        int OnPosRectChange(ref tagRECT lprcPosRect);
    }
}
