/*
 * Declares the first members of IOleInPlaceObject for interop. Calls go by vtable slot, so these
 * five members must keep this order. SetObjectRects is how a host gives the in-place object its
 * new position and clip rectangles, and GetWindow returns the object's window.
 */
using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// OLE's IOleInPlaceObject, with the IOleWindow members it starts with, up to SetObjectRects.
    /// </summary>
    [ComImport]
    [Guid("00000113-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleInPlaceObject
    {
        [PreserveSig]
        int GetWindow(out IntPtr phwnd);

        [PreserveSig]
        int ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);

        [PreserveSig]
        int InPlaceDeactivate();

        [PreserveSig]
        int UIDeactivate();

        [PreserveSig]
        int SetObjectRects(ref tagRECT lprcPosRect, ref tagRECT lprcClipRect);
    }
}
