using mshtml;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// Receives the HTML events the host hooks on a page; true when the event was handled.
    /// </summary>
    public interface IHTMLEventCallBack
    {
        bool HandleHTMLEvent(HTMLEventType eventType, HTMLEventDispIds eventDispId, IHTMLEventObj pEvtObj);
    }

    /// <summary>
    /// Where a hooked HTML event was raised.
    /// </summary>
    public enum HTMLEventType
    {
        HTMLDocumentEvent,
        HTMLWindowEvent,
        HTMLElementEvent,
    }

    /// <summary>
    /// The dispatch ids of the HTML events the host can hook. No event is hooked yet, so none are listed.
    /// </summary>
    public enum HTMLEventDispIds
    {
    }
}
