using BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The browser's IOleInPlaceObject: position and in-place deactivation.
    /// </summary>
    public class OleInPlaceObjectWrapper : ComObjectWrapper<IOleInPlaceObject>
    {
        public OleInPlaceObjectWrapper(IOleInPlaceObject comObject)
            : base(comObject)
        {
        }

        /// <summary>
        /// The rectangle is both the position and the clip area.
        /// </summary>
        public int SetObjectRect(tagRECT rect) => ComObject.SetObjectRects(ref rect, ref rect);

        public override void Dispose()
        {
            ComObject?.InPlaceDeactivate();
            base.Dispose();
        }
    }
}
