using System;

namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    // Events of the hosted browser (DWebBrowserEvents2 and the host's IAuthenticate/IHttpSecurity), as
    // IComWebBrowser raises them. Members a handler writes are settable; the browser reads them back.

    public delegate void BeforeNavigate2EventHandler(object sender, BeforeNavigate2EventArgs e);
    public delegate void AuthenticateEventHandler(object sender, AuthenticateEventArgs e);
    public delegate void DocumentCompleteEventHandler(object sender, DocumentCompleteEventArgs e);
    public delegate void NavigateComplete2EventHandler(object sender, NavigateComplete2EventArgs e);
    public delegate void NavigateErrorEventHandler(object sender, NavigateErrorEventArgs e);
    public delegate void NewWindow2EventHandler(object sender, NewWindow2EventArgs e);
    public delegate void NewWindow3EventHandler(object sender, NewWindow3EventArgs e);
    public delegate void OnVisibleEventHandler(object sender, OnVisibleEventHandlerArgs e);
    public delegate void WindowClosingEventHandler(object sender, WindowClosingEventArgs e);
    public delegate void WindowSetHeightEventHandler(object sender, WindowSetHeightEventArgs e);
    public delegate void WindowSetLeftEventHandler(object sender, WindowSetLeftEventArgs e);
    public delegate void WindowSetTopEventHandler(object sender, WindowSetTopEventArgs e);
    public delegate void WindowSetWidthEventHandler(object sender, WindowSetWidthEventArgs e);
    public delegate void SecurityProblemEventHandler(object sender, SecurityProblemEventArgs e);
    public delegate void TitleChangeEventHandler(object sender, TitleChangeEventArgs e);
    public delegate void ScriptErrorEventHandler(object sender, EventArgs e);

    public class BeforeNavigate2EventArgs : EventArgs
    {
        public BeforeNavigate2EventArgs(string url, string frame, bool isTopLevel)
        {
            Url = url;
            Frame = frame;
            IsTopLevel = isTopLevel;
        }

        public string Url { get; }

        /// <summary>
        /// Target frame name; empty for the main frame.
        /// </summary>
        public string Frame { get; }

        public bool IsTopLevel { get; }
    }

    /// <summary>
    /// Asks the host for credentials; a handler that finds some sets them and handled.
    /// </summary>
    public class AuthenticateEventArgs : EventArgs
    {
        public string username { get; set; }

        public string password { get; set; }

        public bool handled { get; set; }
    }

    public class DocumentCompleteEventArgs : EventArgs
    {
        public DocumentCompleteEventArgs(string url)
        {
            this.url = url;
        }

        public string url { get; }
    }

    public class NavigateComplete2EventArgs : EventArgs
    {
        public NavigateComplete2EventArgs(string url, bool istoplevel)
        {
            this.url = url;
            this.istoplevel = istoplevel;
        }

        public string url { get; }

        public bool istoplevel { get; }
    }

    public class NavigateErrorEventArgs : EventArgs
    {
        public NavigateErrorEventArgs(string url, string targetframe, WinInetErrors statuscode, bool istoplevel)
        {
            this.url = url;
            this.targetframe = targetframe;
            this.statuscode = statuscode;
            this.istoplevel = istoplevel;
        }

        public string url { get; }

        public string targetframe { get; }

        public WinInetErrors statuscode { get; }

        public bool istoplevel { get; }

        /// <summary>
        /// Set to keep the browser from showing its error page.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A page opens a new window; a handler that hosts it hands back the new browser's COM object.
    /// </summary>
    public class NewWindow3EventArgs : EventArgs
    {
        public NewWindow3EventArgs(string url, string urlcontext)
        {
            this.url = url;
            this.urlcontext = urlcontext;
        }

        public string url { get; }

        public string urlcontext { get; }

        public object browser { get; set; }
    }

    /// <summary>
    /// A page opens a new window (older form, no addresses); a handler hands back the new browser's COM
    /// object or cancels.
    /// </summary>
    public class NewWindow2EventArgs : EventArgs
    {
        public object browser { get; set; }

        public bool Cancel { get; set; }
    }

    public class OnVisibleEventHandlerArgs : EventArgs
    {
        public OnVisibleEventHandlerArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }

        public bool IsVisible { get; }
    }

    public class WindowClosingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class WindowSetHeightEventArgs : EventArgs
    {
        public WindowSetHeightEventArgs(int height)
        {
            this.height = height;
        }

        public int height { get; }
    }

    public class WindowSetLeftEventArgs : EventArgs
    {
        public WindowSetLeftEventArgs(int left)
        {
            this.left = left;
        }

        public int left { get; }
    }

    public class WindowSetTopEventArgs : EventArgs
    {
        public WindowSetTopEventArgs(int top)
        {
            this.top = top;
        }

        public int top { get; }
    }

    public class WindowSetWidthEventArgs : EventArgs
    {
        public WindowSetWidthEventArgs(int width)
        {
            this.width = width;
        }

        public int width { get; }
    }

    /// <summary>
    /// IHttpSecurity.OnSecurityProblem: the problem code and the result the browser gets back.
    /// </summary>
    public class SecurityProblemEventArgs : EventArgs
    {
        public SecurityProblemEventArgs(int problem)
        {
            this.problem = problem;
        }

        public int problem { get; }

        public int retvalue { get; set; }
    }

    public class TitleChangeEventArgs : EventArgs
    {
        public TitleChangeEventArgs(string title)
        {
            this.title = title;
        }

        public string title { get; }
    }
}
