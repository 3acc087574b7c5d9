using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// OLE's OLECMD: a command id and the state flags reported for it by IOleCommandTarget.QueryStatus.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tagOLECMD
    {
        public uint cmdID;
        public uint cmdf;
    }
}
