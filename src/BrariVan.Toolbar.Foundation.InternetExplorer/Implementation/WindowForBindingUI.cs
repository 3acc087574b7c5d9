using System;
using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's IWindowForBindingUI: binding UI is parented to the browser's document window.
    /// </summary>
    public class WindowForBindingUI : IWindowForBindingUI
    {
        private readonly DocHostUIHandler _docHostUIHandler;

        public WindowForBindingUI(DocHostUIHandler docHostUIHandler)
        {
            _docHostUIHandler = docHostUIHandler;
        }

        public int GetWindow(ref Guid rguidReason, ref IntPtr phwnd)
        {
            phwnd = _docHostUIHandler.IEServerHandle;
            return HResults.S_OK;
        }
    }
}
