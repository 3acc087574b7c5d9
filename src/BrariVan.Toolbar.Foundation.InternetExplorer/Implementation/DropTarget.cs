using System.Runtime.InteropServices.ComTypes;
using BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's own IDropTarget: the host takes no drops itself (DROPEFFECT_NONE); the browser window
    /// registers its own drop target.
    /// </summary>
    public class DropTarget : IDropTarget
    {
        private const uint DropEffectNone = 0;

        public int DragEnter(IDataObject pDataObj, uint grfKeyState, tagPOINT pt, ref uint pdwEffect)
        {
            pdwEffect = DropEffectNone;
            return HResults.S_OK;
        }

        public int DragOver(uint grfKeyState, tagPOINT pt, ref uint pdwEffect)
        {
            pdwEffect = DropEffectNone;
            return HResults.S_OK;
        }

        public int DragLeave() => HResults.S_OK;

        public int Drop(IDataObject pDataObj, uint grfKeyState, tagPOINT pt, ref uint pdwEffect)
        {
            pdwEffect = DropEffectNone;
            return HResults.S_OK;
        }
    }
}
