/*
 * Adds nothing of its own: it passes the COM IOleCommandTarget to ComObjectWrapper, and all of its
 * behaviour comes from that base class.
 */
using BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The browser's own IOleCommandTarget.
    /// </summary>
    public class OleCommandTargetWrapper : ComObjectWrapper<IOleCommandTarget>
    {
        public OleCommandTargetWrapper(IOleCommandTarget comObject)
            : base(comObject)
        {
        }
    }
}
