using mshtml;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host hooks no HTML events, so none is handled here.
    /// </summary>
    public class HTMLEventCallBack : IHTMLEventCallBack
    {
        public bool HandleHTMLEvent(HTMLEventType eventType, HTMLEventDispIds eventDispId, IHTMLEventObj pEvtObj) => false;
    }
}
