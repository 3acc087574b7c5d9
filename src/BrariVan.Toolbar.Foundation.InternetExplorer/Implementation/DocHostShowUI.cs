using System;
using BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's IDocHostShowUI: the host shows no message boxes or help of its own (S_FALSE leaves
    /// them to the browser).
    /// </summary>
    public class DocHostShowUI : IDocHostShowUI
    {
        public int ShowMessage(
            IntPtr hwnd, string lpstrText, string lpstrCaption, uint dwType, string lpstrHelpFile, uint dwHelpContext,
            ref int lpResult) => HResults.S_FALSE;

        public int ShowHelp(
            IntPtr hwnd, string pszHelpFile, uint uCommand, uint dwData, tagPOINT ptMouse, object pDispatchObjectHit) => HResults.S_FALSE;
    }
}
