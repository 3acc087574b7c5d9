/*
 * Declares IOleClientSite for COM interop; OleClientSite implements it. PreserveSig lets that
 * class return E_NOTIMPL and E_NOINTERFACE as plain ints, and OnShowWindow's bool is marshalled as
 * a four-byte Win32 BOOL.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// OLE's IOleClientSite (vtable order kept).
    /// </summary>
    [ComImport]
    [Guid("00000118-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleClientSite
    {
        [PreserveSig]
        int SaveObject();

        [PreserveSig]
        int GetMoniker(uint dwAssign, uint dwWhichMoniker, out IMoniker ppmk);

        [PreserveSig]
        int GetContainer(out IOleContainer ppContainer);

        [PreserveSig]
        int ShowObject();

        [PreserveSig]
        int OnShowWindow([MarshalAs(UnmanagedType.Bool)] bool fShow);

        [PreserveSig]
        int RequestNewObjectLayout();
    }
}
