using System;
using System.Runtime.InteropServices;
using BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's IOleCommandTarget: the browser's script error command raises ScriptError and scripts
    /// go on running without the error dialog; other commands are left to the browser.
    /// </summary>
    public class OleCommandTarget : IOleCommandTarget
    {
        private const uint OleCmdIdShowScriptError = 40;
        private static readonly Guid CgidDocHostCommandHandler = new Guid("F38BC242-B950-11D1-8918-00C04FC2C836");

        private readonly ComWebBrowser _sender;

        public OleCommandTarget(ComWebBrowser sender)
        {
            _sender = sender;
        }

        public event ScriptErrorEventHandler ScriptError;

        public int QueryStatus(IntPtr pguidCmdGroup, uint cCmds, ref tagOLECMD prgCmds, IntPtr pCmdText) => HResults.OLECMDERR_E_NOTSUPPORTED;

        public int Exec(IntPtr pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (pguidCmdGroup == IntPtr.Zero || nCmdID != OleCmdIdShowScriptError
                || Marshal.PtrToStructure<Guid>(pguidCmdGroup) != CgidDocHostCommandHandler)
            {
                return HResults.OLECMDERR_E_NOTSUPPORTED;
            }

            ScriptError?.Invoke(_sender, EventArgs.Empty);
            if (pvaOut != IntPtr.Zero)
            {
                // True: continue running scripts on the page.
                Marshal.GetNativeVariantForObject(true, pvaOut);
            }

            return HResults.S_OK;
        }
    }
}
