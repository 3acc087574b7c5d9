using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// OLE's IOleContainer. The host hands none out and calls none of its members, so none are declared.
    /// </summary>
    [ComImport]
    [Guid("0000011B-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleContainer
    {
    }
}
