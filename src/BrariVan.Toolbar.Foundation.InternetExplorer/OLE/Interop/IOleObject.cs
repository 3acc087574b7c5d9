using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// OLE's IOleObject, up to DoVerb, the last member the host calls (vtable order kept; interface
    /// pointers the host never passes are taken as IntPtr).
    /// </summary>
    [ComImport]
    [Guid("00000112-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleObject
    {
        [PreserveSig]
        int SetClientSite(IOleClientSite pClientSite);

        [PreserveSig]
        int GetClientSite(out IOleClientSite ppClientSite);

        [PreserveSig]
        int SetHostNames([MarshalAs(UnmanagedType.LPWStr)] string szContainerApp, [MarshalAs(UnmanagedType.LPWStr)] string szContainerObj);

        [PreserveSig]
        int Close(uint dwSaveOption);

        [PreserveSig]
        int SetMoniker(uint dwWhichMoniker, IntPtr pmk);

        [PreserveSig]
        int GetMoniker(uint dwAssign, uint dwWhichMoniker, out IntPtr ppmk);

        [PreserveSig]
        int InitFromData(IntPtr pDataObject, [MarshalAs(UnmanagedType.Bool)] bool fCreation, uint dwReserved);

        [PreserveSig]
        int GetClipboardData(uint dwReserved, out IntPtr ppDataObject);

        [PreserveSig]
        int DoVerb(int iVerb, IntPtr lpmsg, IOleClientSite pActiveSite, int lindex, IntPtr hwndParent, ref tagRECT lprcPosRect);
    }
}
