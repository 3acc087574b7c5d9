/*
 * Acts as the browser's in-place site over the window that an IHandleHolder owns. GetWindow and
 * GetWindowContext read Handle on every call, so they return whatever window the holder has at
 * that moment. Activation and deactivation notices are accepted with S_OK and ignored. Undo,
 * scrolling and context help return E_NOTIMPL.
 */
using System;
using BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's IOleInPlaceSite: the browser is activated in place inside the host window, filling its
    /// client area, with no frame or document window of the host's own.
    /// </summary>
    public class OleInPlaceSite : IOleInPlaceSite
    {
        private readonly IHandleHolder _handleHolder;

        public OleInPlaceSite(IHandleHolder handleHolder)
        {
            _handleHolder = handleHolder;
        }

        public int GetWindow(ref IntPtr phwnd)
        {
            // If the holder has no window yet, this passes on whatever Handle holds at the time.
            phwnd = _handleHolder.Handle;
            return HResults.S_OK;
        }

        public int ContextSensitiveHelp(bool fEnterMode) => HResults.E_NOTIMPL;

        public int CanInPlaceActivate() => HResults.S_OK;

        public int OnInPlaceActivate() => HResults.S_OK;

        public int OnUIActivate() => HResults.S_OK;

        public int GetWindowContext(
            out IOleInPlaceFrame ppFrame, out IOleInPlaceUIWindow ppDoc,
            ref tagRECT lprcPosRect, ref tagRECT lprcClipRect, ref tagOIFI lpFrameInfo)
        {
            ppFrame = null;
            ppDoc = null;
            // The position and the clip rectangle are both the host's client rectangle. For
            // example, a 300 by 200 client area gives (0, 0, 300, 200) for both, so the browser
            // fills the window and nothing is clipped.
            WinApis.GetClientRect(_handleHolder.Handle, out lprcPosRect);
            lprcClipRect = lprcPosRect;
            lpFrameInfo.fMDIApp = 0;
            // hwndFrame is the host window itself, and no accelerator table is given, which
            // matches the null ppFrame.
            lpFrameInfo.hwndFrame = _handleHolder.Handle;
            lpFrameInfo.haccel = IntPtr.Zero;
            lpFrameInfo.cAccelEntries = 0;
            return HResults.S_OK;
        }

        public int Scroll(ref tagSIZE scrollExtent) => HResults.E_NOTIMPL;

        public int OnUIDeactivate(bool fUndoable) => HResults.S_OK;

        public int OnInPlaceDeactivate() => HResults.S_OK;

        public int DiscardUndoState() => HResults.E_NOTIMPL;

        public int DeactivateAndUndo() => HResults.E_NOTIMPL;

        /// <summary>
        /// Position changes the browser asks for are accepted but not applied; sizing is driven
        /// from the host side through HandleResize.
        /// </summary>
        public int OnPosRectChange(ref tagRECT lprcPosRect) => HResults.S_OK;
    }
}
