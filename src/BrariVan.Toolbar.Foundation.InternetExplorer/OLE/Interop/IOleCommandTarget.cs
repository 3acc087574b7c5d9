/*
 * Declares IOleCommandTarget with raw pointers, so a null command group or an absent in or out
 * value is passed as IntPtr.Zero without any marshalled object. prgCmds is by ref to a single
 * tagOLECMD, the first element of the caller's array.
 */
using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// OLE's IOleCommandTarget (group guids and VARIANTs taken as pointers).
    /// </summary>
    [ComImport]
    [Guid("B722BCCB-4E68-101B-A2BC-00AA00404770")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleCommandTarget
    {
        [PreserveSig]
        int QueryStatus(IntPtr pguidCmdGroup, uint cCmds, ref tagOLECMD prgCmds, IntPtr pCmdText);

        [PreserveSig]
        int Exec(IntPtr pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut);
    }
}
