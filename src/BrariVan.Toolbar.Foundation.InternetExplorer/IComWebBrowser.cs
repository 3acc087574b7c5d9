using System;
using System.Threading.Tasks;
using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    /// <summary>
    /// The hosted Internet Explorer browser control (ComWebBrowser): its COM object, navigation,
    /// page text and the browser events forwarded to the host.
    /// </summary>
    public interface IComWebBrowser : IDisposable
    {
        event BeforeNavigate2EventHandler BeforeNavigate2;
        event AuthenticateEventHandler Authenticate;
        event DocumentCompleteEventHandler DocumentComplete;
        event NavigateComplete2EventHandler NavigateComplete2;
        event NavigateErrorEventHandler NavigateError;
        event NewWindow3EventHandler NewWindow3;
        event OnVisibleEventHandler OnVisible;
        event WindowClosingEventHandler WindowClosing;
        event WindowSetHeightEventHandler WindowSetHeight;
        event WindowSetLeftEventHandler WindowSetLeft;
        event WindowSetTopEventHandler WindowSetTop;
        event WindowSetWidthEventHandler WindowSetWidth;
        event SecurityProblemEventHandler SecurityProblem;
        event TitleChangeEventHandler TitleChange;

        IWebBrowser2 WebBrowserObject { get; }

        /// <summary>
        /// Completes once the control has been created in its window.
        /// </summary>
        Task Initialized { get; }

        bool RegisterAsBrowser { get; set; }

        bool Silent { get; set; }

        string LocationUrl { get; }

        object ObjectForScripting { get; set; }

        void WindowHandleCreated(string url);

        void Navigate(string URL);

        void HandleResize();

        string GetText(bool bTopLevel);

        bool LoadHtmlIntoBrowser(string html);
    }
}
