/*
 * Receives the browser's DWebBrowserEvents2 calls and raises the ones the toolbar uses as .NET
 * events. Each handler builds an event args object from the COM arguments and invokes the event if
 * anyone has subscribed. For ref parameters that are handed back, it then copies the args' values
 * into them, so with no subscriber the browser gets its own values back unchanged. IsTopLevel
 * compares the event's pDisp with the wrapper's COM object by reference. The other interface
 * members have empty bodies, so the sink still implements the whole interface.
 */
using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// ComWebBrowser's DWebBrowserEvents2 sink calls, raised as ComWebBrowser's events with ComWebBrowser
    /// as sender. What a handler writes back (Cancel, the new window's browser) is handed to the browser.
    /// An event is top level when it comes from the hosted browser itself rather than from a frame.
    /// </summary>
    public class DWebBrowserEvents2Handler : DWebBrowserEvents2
    {
        /// <summary>
        /// _sender is passed as the sender of every event; _webBrowser is only used for the COM
        /// object that IsTopLevel compares against.
        /// </summary>
        private readonly ComWebBrowser _sender;
        private readonly WebBrowserWrapper _webBrowser;

        public DWebBrowserEvents2Handler(ComWebBrowser sender, WebBrowserWrapper webBrowser)
        {
            _sender = sender;
            _webBrowser = webBrowser;
        }

        public event BeforeNavigate2EventHandler BeforeNavigate2;
        public event DocumentCompleteEventHandler DocumentComplete;
        public event NavigateComplete2EventHandler NavigateComplete2;
        public event NavigateErrorEventHandler NavigateError;
        public event NewWindow2EventHandler NewWindow2;
        public event NewWindow3EventHandler NewWindow3;
        public event OnVisibleEventHandler OnVisible;
        public event WindowClosingEventHandler WindowClosing;
        public event WindowSetHeightEventHandler WindowSetHeight;
        public event WindowSetLeftEventHandler WindowSetLeft;
        public event WindowSetTopEventHandler WindowSetTop;
        public event WindowSetWidthEventHandler WindowSetWidth;
        public event TitleChangeEventHandler TitleChange;

        /// <summary>
        /// Public, and shared with the interface's WindowClosing. The args start from the incoming
        /// Cancel, so a subscriber that sets nothing leaves the browser's value as it was.
        /// IsChildWindow is not passed on.
        /// </summary>
        public void DISPATCH_WindowClosing(bool IsChildWindow, ref bool Cancel)
        {
            var args = new WindowClosingEventArgs { Cancel = Cancel };
            WindowClosing?.Invoke(_sender, args);
            Cancel = args.Cancel;
        }

        /// <summary>
        /// Uses reference identity, not equality: a frame's pDisp is a different object, so events
        /// from a frame report false. A null pDisp also gives false.
        /// </summary>
        private bool IsTopLevel(object pDisp) => pDisp != null && ReferenceEquals(pDisp, _webBrowser.ComObject);

        void DWebBrowserEvents2.BeforeNavigate2(
            object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers,
            ref bool Cancel)
        {
            // URL and TargetFrameName arrive as VARIANTs in object parameters. A URL that is not a
            // string becomes null, and a missing frame name becomes an empty string.
            BeforeNavigate2?.Invoke(_sender, new BeforeNavigate2EventArgs(URL as string, TargetFrameName as string ?? string.Empty, IsTopLevel(pDisp)));
        }

        void DWebBrowserEvents2.DocumentComplete(object pDisp, ref object URL)
        {
            DocumentComplete?.Invoke(_sender, new DocumentCompleteEventArgs(URL as string));
        }

        void DWebBrowserEvents2.NavigateComplete2(object pDisp, ref object URL)
        {
            // Carries the same top-level flag as BeforeNavigate2, so subscribers can ignore frame
            // navigations.
            NavigateComplete2?.Invoke(_sender, new NavigateComplete2EventArgs(URL as string, IsTopLevel(pDisp)));
        }

        void DWebBrowserEvents2.NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel)
        {
            // StatusCode arrives boxed as an int and is cast to WinInetErrors; a code the enum
            // does not name keeps its number. Cancel is copied in first and back out afterwards,
            // so a subscriber's choice reaches the browser.
            var args = new NavigateErrorEventArgs(
                URL as string, Frame as string ?? string.Empty, (WinInetErrors)(int)StatusCode, IsTopLevel(pDisp)) { Cancel = Cancel };
            NavigateError?.Invoke(_sender, args);
            Cancel = args.Cancel;
        }

        void DWebBrowserEvents2.NewWindow2(ref object ppDisp, ref bool Cancel)
        {
            // browser starts as whatever the browser passed in ppDisp. A subscriber may replace it
            // with the browser object that should host the new window, and both it and Cancel are
            // written back.
            var args = new NewWindow2EventArgs { browser = ppDisp, Cancel = Cancel };
            NewWindow2?.Invoke(_sender, args);
            ppDisp = args.browser;
            Cancel = args.Cancel;
        }

        void DWebBrowserEvents2.NewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
        {
            // Like NewWindow2 for ppDisp, with the target URL and the referring URL added; dwFlags
            // is not passed on.
            var args = new NewWindow3EventArgs(bstrUrl, bstrUrlContext) { browser = ppDisp };
            NewWindow3?.Invoke(_sender, args);
            ppDisp = args.browser;
        }

        void DWebBrowserEvents2.OnVisible(bool Visible)
        {
            OnVisible?.Invoke(_sender, new OnVisibleEventHandlerArgs(Visible));
        }

        void DWebBrowserEvents2.WindowClosing(bool IsChildWindow, ref bool Cancel)
        {
            // Routed through the public method, so the COM path and direct callers raise
            // WindowClosing the same way.
            DISPATCH_WindowClosing(IsChildWindow, ref Cancel);
        }

        void DWebBrowserEvents2.WindowSetHeight(int Height)
        {
            // Window placement requests (height here, then left, top and width) are passed on as
            // the plain numbers the browser sent.
            WindowSetHeight?.Invoke(_sender, new WindowSetHeightEventArgs(Height));
        }

        void DWebBrowserEvents2.WindowSetLeft(int Left)
        {
            WindowSetLeft?.Invoke(_sender, new WindowSetLeftEventArgs(Left));
        }

        void DWebBrowserEvents2.WindowSetTop(int Top)
        {
            WindowSetTop?.Invoke(_sender, new WindowSetTopEventArgs(Top));
        }

        void DWebBrowserEvents2.WindowSetWidth(int Width)
        {
            WindowSetWidth?.Invoke(_sender, new WindowSetWidthEventArgs(Width));
        }

        void DWebBrowserEvents2.TitleChange(string Text)
        {
            // The new title text is passed on as it arrives, without a top-level check, so a
            // subscriber gets every title change the browser reports.
            TitleChange?.Invoke(_sender, new TitleChangeEventArgs(Text));
        }

        // The remaining browser events have no ComWebBrowser event.
        void DWebBrowserEvents2.ClientToHostWindow(ref int CX, ref int CY) { }
        void DWebBrowserEvents2.CommandStateChange(int Command, bool Enable) { }
        void DWebBrowserEvents2.DownloadBegin() { }
        void DWebBrowserEvents2.DownloadComplete() { }
        void DWebBrowserEvents2.FileDownload(bool ActiveDocument, ref bool Cancel) { }
        void DWebBrowserEvents2.OnFullScreen(bool FullScreen) { }
        void DWebBrowserEvents2.OnMenuBar(bool MenuBar) { }
        void DWebBrowserEvents2.OnQuit() { }
        void DWebBrowserEvents2.OnStatusBar(bool StatusBar) { }
        void DWebBrowserEvents2.OnTheaterMode(bool TheaterMode) { }
        void DWebBrowserEvents2.OnToolBar(bool ToolBar) { }
        void DWebBrowserEvents2.UpdatePageStatus(object pDisp, ref object nPage, ref object fDone) { }
        void DWebBrowserEvents2.PrintTemplateInstantiation(object pDisp) { }
        void DWebBrowserEvents2.PrintTemplateTeardown(object pDisp) { }
        void DWebBrowserEvents2.PrivacyImpactedStateChange(bool bImpacted) { }
        void DWebBrowserEvents2.ProgressChange(int Progress, int ProgressMax) { }
        void DWebBrowserEvents2.PropertyChange(string szProperty) { }
        void DWebBrowserEvents2.SetSecureLockIcon(int SecureLockIcon) { }
        void DWebBrowserEvents2.StatusTextChange(string Text) { }
        void DWebBrowserEvents2.WindowSetResizable(bool Resizable) { }
    }
}
