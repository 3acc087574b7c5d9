/*
 * Declares OLE's IDropTarget with members that return HRESULTs. pdwEffect is by ref because the
 * caller passes the allowed effects in and the target writes the chosen effect back. The cursor
 * position, tagPOINT, is passed by value.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// OLE's IDropTarget (vtable order kept).
    /// </summary>
    [ComImport]
    [Guid("00000122-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDropTarget
    {
        [PreserveSig]
        int DragEnter(IDataObject pDataObj, uint grfKeyState, tagPOINT pt, ref uint pdwEffect);

        [PreserveSig]
        int DragOver(uint grfKeyState, tagPOINT pt, ref uint pdwEffect);

        [PreserveSig]
        int DragLeave();

        [PreserveSig]
        int Drop(IDataObject pDataObj, uint grfKeyState, tagPOINT pt, ref uint pdwEffect);
    }
}
