using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's IHTMLOMWindowServices: a page's window.moveTo/moveBy/resizeTo/resizeBy do not move
    /// or size the host window; the host places its windows itself (WindowSetLeft and the like).
    /// </summary>
    public class HTMLOMWindowServices : IHTMLOMWindowServices
    {
        public void moveTo(int x, int y)
        {
        }

        public void moveBy(int x, int y)
        {
        }

        public void resizeTo(int x, int y)
        {
        }

        public void resizeBy(int x, int y)
        {
        }
    }
}
