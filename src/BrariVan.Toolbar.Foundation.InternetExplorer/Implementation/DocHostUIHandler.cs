using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop;
using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's IDocHostUIHandler: a flat borderless view, the browser's own menus, drop target and
    /// keys, and window.external answered by ObjectForScripting. It also finds the browser's
    /// "Internet Explorer_Server" window, which binding and security UI is parented to.
    /// </summary>
    public class DocHostUIHandler : IDocHostUIHandler
    {
        private readonly OleWindowWrapper _oleWindow;
        private readonly ComWebBrowser _host;

        public DocHostUIHandler(OleWindowWrapper oleWindow, ComWebBrowser host)
        {
            _oleWindow = oleWindow;
            _host = host;
        }

        public object ObjectForScripting { get; set; }

        /// <summary>
        /// IntPtr.Zero until WBIEServerHandle has found it.
        /// </summary>
        public IntPtr IEServerHandle { get; private set; }

        /// <summary>
        /// Looks the browser's document window up below the window the browser object created.
        /// </summary>
        public void WBIEServerHandle()
        {
            var shellEmbedding = _oleWindow.GetWindow();
            if (shellEmbedding == IntPtr.Zero)
            {
                return;
            }

            var docObjectView = FindWindowEx(shellEmbedding, IntPtr.Zero, "Shell DocObject View", null);
            if (docObjectView != IntPtr.Zero)
            {
                IEServerHandle = FindWindowEx(docObjectView, IntPtr.Zero, "Internet Explorer_Server", null);
            }
        }

        /// <summary>
        /// S_FALSE: the browser shows its own context menu.
        /// </summary>
        public int ShowContextMenu(uint id, ref tagPOINT point, object pcmdtReserved, object pdispReserved) => HResults.S_FALSE;

        public int GetHostInfo(ref DOCHOSTUIINFO info)
        {
            info.cbSize = (uint)Marshal.SizeOf(typeof(DOCHOSTUIINFO));
            info.dwFlags = (uint)DOCHOSTUIFLAG.NO3DBORDER;
            return HResults.S_OK;
        }

        public int ShowUI(int dwID, IOleInPlaceActiveObject activeObject, IOleCommandTarget commandTarget, IOleInPlaceFrame frame,
            IOleInPlaceUIWindow doc) => HResults.S_FALSE;

        public int HideUI() => HResults.S_OK;

        public int UpdateUI() => HResults.S_OK;

        public int EnableModeless(bool fEnable) => HResults.S_OK;

        public int OnDocWindowActivate(bool fActivate) => HResults.S_OK;

        public int OnFrameWindowActivate(bool fActivate) => HResults.S_OK;

        public int ResizeBorder(ref tagRECT rect, IOleInPlaceUIWindow doc, bool fFrameWindow) => HResults.S_OK;

        /// <summary>
        /// S_FALSE: the browser handles the key itself.
        /// </summary>
        public int TranslateAccelerator(ref tagMSG msg, ref Guid group, uint nCmdID) => HResults.S_FALSE;

        public int GetOptionKeyPath(out string pbstrKey, uint dw)
        {
            pbstrKey = null;
            return HResults.S_FALSE;
        }

        public int GetDropTarget(IDropTarget pDropTarget, out IDropTarget ppDropTarget)
        {
            ppDropTarget = null;
            return HResults.E_NOTIMPL;
        }

        public int GetExternal(out object ppDispatch)
        {
            ppDispatch = ObjectForScripting;
            return ppDispatch != null ? HResults.S_OK : HResults.S_FALSE;
        }

        public int TranslateUrl(uint dwTranslate, string strURLIn, out string pstrURLOut)
        {
            pstrURLOut = null;
            return HResults.S_FALSE;
        }

        public int FilterDataObject(IDataObject pDO, out IDataObject ppDORet)
        {
            ppDORet = null;
            return HResults.S_FALSE;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);
    }
}
