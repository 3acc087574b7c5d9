/*
 * Hosts the WebBrowser ActiveX control through COM. The constructor creates the control from its
 * CLSID, wraps each interface it needs, registers this object as the DWebBrowserEvents2 sink and
 * sets it as the client site. Every host interface the control calls back on is implemented
 * explicitly here and forwarded to a dedicated helper object, and each public event is forwarded
 * to a helper's event. WindowHandleCreated must run once the host window exists: it sizes and
 * in-place activates the control, navigates, and then sets IsInitialised, which completes the
 * Initialized task. Most public members do nothing until then, and Dispose unadvises the sink,
 * disposes the wrappers and releases the root object.
 */
#nullable enable

namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using BrariVan.Toolbar.Foundation.InternetExplorer.Implementation;
    using BrariVan.Toolbar.Foundation.Threading;
    using OLE.Interop;
    using ComTypes = System.Runtime.InteropServices.ComTypes;
    using IServiceProvider = OLE.Interop.IServiceProvider;
    using MSHTML;
    using mshtml;

    /// <summary>
    /// Made visible to COM because this instance is handed to the control as its client site, event
    /// sink and service object, so the control calls back into it through the interfaces listed
    /// below.
    /// </summary>
    [ComVisible(true)]
    public class ComWebBrowser :
        IOleClientSite, IOleInPlaceSite, IDocHostShowUI, IDocHostUIHandler, DWebBrowserEvents2, IDropTarget,
        IServiceProvider, IHttpSecurity, IWindowForBindingUI, INewWindowManager, IAuthenticate, IOleCommandTarget,
        IInternetSecurityManager, IHTMLEventCallBack, IProtectFocus, IHTMLOMWindowServices, IComWebBrowser, IDisposable
    {
        /// <summary>
        /// Download-control flags that are reported to the control through the dispatch member
        /// marked with DispId -5512.
        /// </summary>
        private const DOCDOWNLOADCTLFLAG DlCtlFlags = DOCDOWNLOADCTLFLAG.DLIMAGES | DOCDOWNLOADCTLFLAG.VIDEOS | DOCDOWNLOADCTLFLAG.BGSOUNDS;
        /// <summary>
        /// Fallback address used by WindowHandleCreated when it gets a null or empty URL, and
        /// returned by LocationUrl before initialisation.
        /// </summary>
        private const string Url = "about:blank";

        /// <summary>
        /// The single runtime callable wrapper for the created control. Every wrapper field below
        /// is built by casting this same object to a different interface. Dispose releases it and
        /// then sets it to null.
        /// </summary>
        private object _rootComObject;
        /// <summary>
        /// Supplies the host window handle, which is read again on activation, resize, focus and
        /// visibility changes.
        /// </summary>
        private readonly IHandleHolder _handleHolder;
        private readonly OleObjectWrapper _oleObjectWrapper;
        private readonly OleInPlaceObjectWrapper _oleInPlaceObjectWrapper;
        private readonly OleCommandTargetWrapper _oleCommandTargetWrapper;
        /// <summary>
        /// Cookie returned by Advise in the constructor. Dispose passes it back to UnAdvise to
        /// detach this sink.
        /// </summary>
        private readonly int _connectionPointCookie;
        private readonly ConnectionPointContainerWrapper _connectionPointContainer;
        private readonly OleWindowWrapper _oleWindowWrapper;
        private readonly OleClientSite _oleClientSite;
        private readonly HTMLEventCallBack _htmlEventCallBack;
        private readonly HTMLOMWindowServices _htmlomWindowServices;
        private readonly OleInPlaceSite _oleInPlaceSite;
        private readonly DocHostShowUI _docHostShowUI;
        private readonly DocHostUIHandler _docHostUIHandler;
        private readonly DWebBrowserEvents2Handler _dWebBrowserEvents2Handler;
        private readonly DropTarget _dropTarget;
        private readonly OleCommandTarget _oleCommandTarget;
        private readonly InternetSecurityManager _internetSecurityManager;
        private readonly ProtectFocus _protectFocus;
        private readonly Authenticate _authenticate;
        private readonly NewWindowManager _newWindowManager;
        private readonly WindowForBindingUI _windowForBindingUI;
        private readonly HttpSecurity _httpSecurity;
        private readonly ServiceProvider _serviceProvider;
        private readonly WebBrowserWrapper _webBrowser2;
        /// <summary>
        /// Completed from the IsInitialised setter and exposed to callers as Initialized.
        /// </summary>
        private readonly TaskCompletionSource _initializedCompletionSource = new TaskCompletionSource();
        /// <summary>
        /// Set on the first Dispose call so that any later call returns at once.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Backing field for IsInitialised. Assign it only through that property so the Initialized
        /// task is completed.
        /// </summary>
        private bool _isInitialised;
        /// <summary>
        /// The last client rectangle, all zeros until WindowHandleCreated runs. SetFocus and
        /// SetVisibility pass it with their OLE verbs, and HandleResize refreshes it.
        /// </summary>
        private tagRECT _controlRect = new tagRECT(0, 0, 0, 0);

        /// <summary>
        /// Like every event below, this one holds no delegate list of its own: add and remove
        /// attach straight to the matching event on a helper object.
        /// </summary>
        public event BeforeNavigate2EventHandler BeforeNavigate2
        {
            add => _dWebBrowserEvents2Handler.BeforeNavigate2 += value;
            remove => _dWebBrowserEvents2Handler.BeforeNavigate2 -= value;
        }

        /// <summary>
        /// Exposed at dispatch id -5512, so a dispatch call from the control for that id returns
        /// DlCtlFlags as an int.
        /// </summary>
        [DispId(-5512)]
        public int Idispatch_AmbiantDlControl_Invoke_Handler() => (int)DlCtlFlags;

        /// <summary>
        /// The raw IWebBrowser2 held by the wrapper, returned without any initialisation check.
        /// </summary>
        public IWebBrowser2 WebBrowserObject => _webBrowser2.ComObject;

        /// <summary>
        /// Factory that hands callers the IComWebBrowser interface rather than the concrete class.
        /// </summary>
        public static IComWebBrowser Create(IHandleHolder handleHolder)
        {
            return new ComWebBrowser(handleHolder);
        }

        /// <summary>
        /// The order of these steps matters. The events handler is built before Advise, because
        /// events that arrive through this object's DWebBrowserEvents2 members are forwarded to it.
        /// SetClientSite comes after every helper exists, because once it is set the control can
        /// call the explicit interface members, and those forward to the helpers.
        /// </summary>
        internal ComWebBrowser(IHandleHolder handleHolder)
        {
            Type webBrowserRuntime = Type.GetTypeFromCLSID(Iid_Clsids.CLSID_WebBrowser, true);
            // Instantiates the COM class. All later interface casts go against this one object.
            _rootComObject = Activator.CreateInstance(webBrowserRuntime);
            _handleHolder = handleHolder;

            // Each cast below asks the same COM object for another interface. A cast throws
            // InvalidCastException if the control does not provide that interface.
            _oleObjectWrapper = new OleObjectWrapper((IOleObject)_rootComObject);
            _oleInPlaceObjectWrapper = new OleInPlaceObjectWrapper((IOleInPlaceObject)_rootComObject);
            _webBrowser2 = new WebBrowserWrapper((IWebBrowser2)_rootComObject);
            _connectionPointContainer = new ConnectionPointContainerWrapper((ComTypes.IConnectionPointContainer)_rootComObject);
            _dWebBrowserEvents2Handler = new DWebBrowserEvents2Handler(this, _webBrowser2);
            // Registers this instance, not the handler, as the DWebBrowserEvents2 sink, and keeps
            // the cookie for Dispose.
            _connectionPointCookie = _connectionPointContainer.Advise<DWebBrowserEvents2>(this);
            _oleCommandTargetWrapper = new OleCommandTargetWrapper((IOleCommandTarget)_rootComObject);
            _oleWindowWrapper = new OleWindowWrapper((IOleWindow)_rootComObject);
            _oleClientSite = new OleClientSite();
            _htmlEventCallBack = new HTMLEventCallBack();
            _htmlomWindowServices = new HTMLOMWindowServices();
            _oleInPlaceSite = new OleInPlaceSite(handleHolder);
            _docHostShowUI = new DocHostShowUI();
            // The UI handler receives the OLE window wrapper and this instance. WindowForBindingUI
            // and HttpSecurity below receive the UI handler in turn.
            _docHostUIHandler = new DocHostUIHandler(_oleWindowWrapper, this);
            _dropTarget = new DropTarget();
            _oleCommandTarget = new OleCommandTarget(this);
            _internetSecurityManager = new InternetSecurityManager();
            _protectFocus = new ProtectFocus();
            _authenticate = new Authenticate(this, handleHolder);
            _newWindowManager = new NewWindowManager();
            _windowForBindingUI = new WindowForBindingUI(_docHostUIHandler);
            _httpSecurity = new HttpSecurity(_docHostUIHandler, this);
            // All seven constructor arguments are this instance, which implements the
            // service-related interfaces listed on the class.
            _serviceProvider = new ServiceProvider(this, this, this, this, this, this, this);

            // Sets the client site first. The host name and drop-target registration follow only
            // after the control has its site.
            _oleObjectWrapper.SetClientSite(this);
            _oleObjectWrapper.SetHostName();
            // Lets the control accept drag-and-drop onto its window.
            _webBrowser2.ComObject.RegisterAsDropTarget = true;
        }

        /// <summary>
        /// Completes when WindowHandleCreated has finished. Awaiting it before calling Navigate,
        /// Refresh or the gated properties avoids those calls being silently ignored.
        /// </summary>
        public Task Initialized => _initializedCompletionSource.Task;

        /// <summary>
        /// Comes from the authentication helper rather than the DWebBrowserEvents2 handler.
        /// </summary>
        public event AuthenticateEventHandler Authenticate
        {
            add => _authenticate.WBAuthenticate += value;
            remove => _authenticate.WBAuthenticate -= value;
        }

        public event DocumentCompleteEventHandler DocumentComplete
        {
            add => _dWebBrowserEvents2Handler.DocumentComplete += value;
            remove => _dWebBrowserEvents2Handler.DocumentComplete -= value;
        }

        public event NavigateComplete2EventHandler NavigateComplete2
        {
            add => _dWebBrowserEvents2Handler.NavigateComplete2 += value;
            remove => _dWebBrowserEvents2Handler.NavigateComplete2 -= value;
        }

        public event NavigateErrorEventHandler NavigateError
        {
            add => _dWebBrowserEvents2Handler.NavigateError += value;
            remove => _dWebBrowserEvents2Handler.NavigateError -= value;
        }

        public event NewWindow2EventHandler NewWindow2
        {
            add => _dWebBrowserEvents2Handler.NewWindow2 += value;
            remove => _dWebBrowserEvents2Handler.NewWindow2 -= value;
        }

        public event NewWindow3EventHandler NewWindow3
        {
            add => _dWebBrowserEvents2Handler.NewWindow3 += value;
            remove => _dWebBrowserEvents2Handler.NewWindow3 -= value;
        }

        public event OnVisibleEventHandler OnVisible
        {
            add => _dWebBrowserEvents2Handler.OnVisible += value;
            remove => _dWebBrowserEvents2Handler.OnVisible -= value;
        }

        public event WindowClosingEventHandler WindowClosing
        {
            add => _dWebBrowserEvents2Handler.WindowClosing += value;
            remove => _dWebBrowserEvents2Handler.WindowClosing -= value;
        }

        public event WindowSetHeightEventHandler WindowSetHeight
        {
            add => _dWebBrowserEvents2Handler.WindowSetHeight += value;
            remove => _dWebBrowserEvents2Handler.WindowSetHeight -= value;
        }

        public event WindowSetLeftEventHandler WindowSetLeft
        {
            add => _dWebBrowserEvents2Handler.WindowSetLeft += value;
            remove => _dWebBrowserEvents2Handler.WindowSetLeft -= value;
        }

        public event WindowSetTopEventHandler WindowSetTop
        {
            add => _dWebBrowserEvents2Handler.WindowSetTop += value;
            remove => _dWebBrowserEvents2Handler.WindowSetTop -= value;
        }

        public event WindowSetWidthEventHandler WindowSetWidth
        {
            add => _dWebBrowserEvents2Handler.WindowSetWidth += value;
            remove => _dWebBrowserEvents2Handler.WindowSetWidth -= value;
        }

        /// <summary>
        /// Raised by the HTTP security helper when the control reports a security problem through
        /// IHttpSecurity.
        /// </summary>
        public event SecurityProblemEventHandler SecurityProblem
        {
            add => _httpSecurity.WBSecurityProblem += value;
            remove => _httpSecurity.WBSecurityProblem -= value;
        }

        /// <summary>
        /// Raised by the command-target helper, which receives the control's IOleCommandTarget
        /// calls.
        /// </summary>
        public event ScriptErrorEventHandler ScriptError
        {
            add => _oleCommandTarget.ScriptError += value;
            remove => _oleCommandTarget.ScriptError -= value;
        }

        public event TitleChangeEventHandler TitleChange
        {
            add => _dWebBrowserEvents2Handler.TitleChange += value;
            remove => _dWebBrowserEvents2Handler.TitleChange -= value;
        }

        /// <summary>
        /// Before initialisation the getter returns false without touching COM, and the setter
        /// drops the value. A value set early is lost, not deferred.
        /// </summary>
        public bool RegisterAsBrowser
        {
            get
            {
                return IsInitialised && _webBrowser2.ComObject.RegisterAsBrowser;
            }

            set
            {
                if (IsInitialised)
                {
                    _webBrowser2.ComObject.RegisterAsBrowser = value;
                }
            }
        }

        /// <summary>
        /// Same gating as RegisterAsBrowser: it reads false and writes are ignored until
        /// WindowHandleCreated completes.
        /// </summary>
        public bool Silent
        {
            get
            {
                return IsInitialised && _webBrowser2.ComObject.Silent;
            }

            set
            {
                if (IsInitialised)
                {
                    _webBrowser2.ComObject.Silent = value;
                }
            }
        }

        /// <summary>
        /// Returns "about:blank" while uninitialised or when the wrapper's COM object is null.
        /// Otherwise it returns the control's current LocationURL.
        /// </summary>
        public string LocationUrl
        {
            get
            {
                if (IsInitialised && _webBrowser2.ComObject != null)
                {
                    return _webBrowser2.ComObject.LocationURL;
                }

                return Url;
            }
        }

        /// <summary>
        /// Stored on the UI handler and not gated by IsInitialised, so it can be set before the
        /// window handle exists.
        /// </summary>
        public object? ObjectForScripting
        {
            get
            {
                return _docHostUIHandler.ObjectForScripting;
            }

            set
            {
                _docHostUIHandler.ObjectForScripting = value;
            }
        }

        /// <summary>
        /// Every assignment, whatever the value, also calls Complete on the completion source. In
        /// this class only WindowHandleCreated assigns it, and always with true.
        /// </summary>
        private bool IsInitialised
        {
            get
            {
                return _isInitialised;
            }

            set
            {
                _isInitialised = value;
                _initializedCompletionSource.Complete();
            }
        }

        /// <summary>
        /// Each IOleClientSite member casts the client-site helper to the same interface and
        /// returns its HRESULT unchanged.
        /// </summary>
        int IOleClientSite.SaveObject()
        {
            return ((IOleClientSite)_oleClientSite).SaveObject();
        }

        int IOleClientSite.GetMoniker(uint dwAssign, uint dwWhichMoniker, out ComTypes.IMoniker? ppmk)
        {
            return ((IOleClientSite)_oleClientSite).GetMoniker(dwAssign, dwWhichMoniker, out ppmk);
        }

        int IOleClientSite.GetContainer(out IOleContainer? ppContainer)
        {
            return ((IOleClientSite)_oleClientSite).GetContainer(out ppContainer);
        }

        int IOleClientSite.ShowObject()
        {
            return ((IOleClientSite)_oleClientSite).ShowObject();
        }

        int IOleClientSite.OnShowWindow(bool fShow)
        {
            return ((IOleClientSite)_oleClientSite).OnShowWindow(fShow);
        }

        int IOleClientSite.RequestNewObjectLayout()
        {
            return ((IOleClientSite)_oleClientSite).RequestNewObjectLayout();
        }

        /// <summary>
        /// IOleInPlaceSite calls go to the in-place site helper, which was built with the handle
        /// holder so it can answer GetWindow and the window-context queries.
        /// </summary>
        int IOleInPlaceSite.GetWindow(ref IntPtr phwnd)
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).GetWindow(ref phwnd);
        }

        int IOleInPlaceSite.ContextSensitiveHelp(bool fEnterMode)
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).ContextSensitiveHelp(fEnterMode);
        }

        int IOleInPlaceSite.CanInPlaceActivate()
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).CanInPlaceActivate();
        }

        int IOleInPlaceSite.OnInPlaceActivate()
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).OnInPlaceActivate();
        }

        int IOleInPlaceSite.OnUIActivate()
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).OnUIActivate();
        }

        /// <summary>
        /// The out and ref frame, document and rectangle arguments are filled in by the helper and
        /// pass straight back to the control.
        /// </summary>
        int IOleInPlaceSite.GetWindowContext(
            out IOleInPlaceFrame? ppFrame, out IOleInPlaceUIWindow? ppDoc,
            ref tagRECT lprcPosRect, ref tagRECT lprcClipRect, ref tagOIFI lpFrameInfo)
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).GetWindowContext(
                out ppFrame, out ppDoc, ref lprcPosRect, ref lprcClipRect, ref lpFrameInfo);
        }

        int IOleInPlaceSite.Scroll(ref tagSIZE scrollExtent)
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).Scroll(ref scrollExtent);
        }

        int IOleInPlaceSite.OnUIDeactivate(bool fUndoable)
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).OnUIDeactivate(fUndoable);
        }

        int IOleInPlaceSite.OnInPlaceDeactivate()
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).OnInPlaceDeactivate();
        }

        int IOleInPlaceSite.DiscardUndoState()
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).DiscardUndoState();
        }

        int IOleInPlaceSite.DeactivateAndUndo()
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).DeactivateAndUndo();
        }

        int IOleInPlaceSite.OnPosRectChange(ref tagRECT lprcPosRect)
        {
            return ((IOleInPlaceSite)_oleInPlaceSite).OnPosRectChange(ref lprcPosRect);
        }

        /// <summary>
        /// Message-box and help requests from the control go to the show-UI helper, which fills
        /// lpResult.
        /// </summary>
        int IDocHostShowUI.ShowMessage(
            IntPtr hwnd, string? lpstrText, string? lpstrCaption, uint dwType, string lpstrHelpFile, uint dwHelpContext,
            ref int lpResult)
        {
            return ((IDocHostShowUI)_docHostShowUI).ShowMessage(
                hwnd, lpstrText, lpstrCaption, dwType, lpstrHelpFile, dwHelpContext, ref lpResult);
        }

        int IDocHostShowUI.ShowHelp(
            IntPtr hwnd, string pszHelpFile, uint uCommand, uint dwData, tagPOINT ptMouse, object pDispatchObjectHit)
        {
            return ((IDocHostShowUI)_docHostShowUI).ShowHelp(
                hwnd, pszHelpFile, uCommand, dwData, ptMouse, pDispatchObjectHit);
        }

        /// <summary>
        /// IDocHostUIHandler calls go to the UI handler helper. That helper also holds
        /// ObjectForScripting and the OLE window wrapper.
        /// </summary>
        int IDocHostUIHandler.ShowContextMenu(uint id, ref tagPOINT point, object? pcmdtReserved, object? pdispReserved)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).ShowContextMenu(id, ref point, pcmdtReserved, pdispReserved);
        }

        int IDocHostUIHandler.GetHostInfo(ref DOCHOSTUIINFO info)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).GetHostInfo(ref info);
        }

        int IDocHostUIHandler.ShowUI(
            int dwID, IOleInPlaceActiveObject? activeObject, IOleCommandTarget? commandTarget, IOleInPlaceFrame? frame, IOleInPlaceUIWindow? doc)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).ShowUI(dwID, activeObject, commandTarget, frame, doc);
        }

        int IDocHostUIHandler.HideUI()
        {
            return ((IDocHostUIHandler)_docHostUIHandler).HideUI();
        }

        int IDocHostUIHandler.UpdateUI()
        {
            return ((IDocHostUIHandler)_docHostUIHandler).UpdateUI();
        }

        int IDocHostUIHandler.EnableModeless(bool fEnable)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).EnableModeless(fEnable);
        }

        int IDocHostUIHandler.OnDocWindowActivate(bool fActivate)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).OnDocWindowActivate(fActivate);
        }

        int IDocHostUIHandler.OnFrameWindowActivate(bool fActivate)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).OnFrameWindowActivate(fActivate);
        }

        int IDocHostUIHandler.ResizeBorder(ref tagRECT rect, IOleInPlaceUIWindow doc, bool fFrameWindow)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).ResizeBorder(ref rect, doc, fFrameWindow);
        }

        int IDocHostUIHandler.TranslateAccelerator(ref tagMSG msg, ref Guid group, uint nCmdID)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).TranslateAccelerator(ref msg, ref group, nCmdID);
        }

        int IDocHostUIHandler.GetOptionKeyPath(out string? pbstrKey, uint dw)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).GetOptionKeyPath(out pbstrKey, dw);
        }

        /// <summary>
        /// The helper decides which drop target the control uses. This object's own IDropTarget
        /// members forward separately to the drop-target helper.
        /// </summary>
        int IDocHostUIHandler.GetDropTarget(IDropTarget pDropTarget, out IDropTarget ppDropTarget)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).GetDropTarget(pDropTarget, out ppDropTarget);
        }

        /// <summary>
        /// The helper answers the request for the host's external dispatch object.
        /// </summary>
        int IDocHostUIHandler.GetExternal(out object? ppDispatch)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).GetExternal(out ppDispatch);
        }

        int IDocHostUIHandler.TranslateUrl(uint dwTranslate, string strURLIn, out string? pstrURLOut)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).TranslateUrl(dwTranslate, strURLIn, out pstrURLOut);
        }

        int IDocHostUIHandler.FilterDataObject(ComTypes.IDataObject? pDO, out ComTypes.IDataObject? ppDORet)
        {
            return ((IDocHostUIHandler)_docHostUIHandler).FilterDataObject(pDO, out ppDORet);
        }

        /// <summary>
        /// Dispatch ids bind the control's event calls to these members. Every ref argument is
        /// passed through, so a handler that sets Cancel or changes another ref argument changes
        /// what the control sees.
        /// </summary>
        [DispId(250)]
        void DWebBrowserEvents2.BeforeNavigate2(
            [In] object? pDisp, [In] ref object URL, [In] ref object Flags, [In] ref object TargetFrameName,
            [In] ref object? PostData, [In] ref object? Headers, [In, Out] ref bool Cancel)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).BeforeNavigate2(
                pDisp, ref URL, ref Flags, ref TargetFrameName, ref PostData, ref Headers, ref Cancel);
        }

        /// <summary>
        /// CX and CY are in/out, so the handler can adjust the requested client size before it
        /// returns to the control.
        /// </summary>
        [DispId(268)]
        void DWebBrowserEvents2.ClientToHostWindow([In, Out] ref int CX, [In, Out] ref int CY)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).ClientToHostWindow(ref CX, ref CY);
        }

        [DispId(105)]
        void DWebBrowserEvents2.CommandStateChange([In] int Command, [In] bool Enable)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).CommandStateChange(Command, Enable);
        }

        [DispId(104)]
        void DWebBrowserEvents2.DocumentComplete([In] object? pDisp, [In] ref object URL)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).DocumentComplete(pDisp, ref URL);
        }

        [DispId(106)]
        void DWebBrowserEvents2.DownloadBegin()
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).DownloadBegin();
        }

        [DispId(259)]
        void DWebBrowserEvents2.DownloadComplete()
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).DownloadComplete();
        }

        /// <summary>
        /// Setting Cancel in the handler is passed back to the control for this download.
        /// </summary>
        [DispId(270)]
        void DWebBrowserEvents2.FileDownload([In] bool ActiveDocument, [In, Out] ref bool Cancel)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).FileDownload(ActiveDocument, ref Cancel);
        }

        [DispId(252)]
        void DWebBrowserEvents2.NavigateComplete2([In] object? pDisp, [In] ref object URL)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).NavigateComplete2(pDisp, ref URL);
        }

        [DispId(271)]
        void DWebBrowserEvents2.NavigateError(
            [In] object? pDisp, [In] ref object URL, [In] ref object Frame, [In] ref object StatusCode,
            [In, Out] ref bool Cancel)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).NavigateError(pDisp, ref URL, ref Frame, ref StatusCode, ref Cancel);
        }

        /// <summary>
        /// Both ppDisp and Cancel pass back through, so the handler can supply a browser object for
        /// the new window or cancel it.
        /// </summary>
        [DispId(251)]
        void DWebBrowserEvents2.NewWindow2([In, Out] ref object? ppDisp, [In, Out] ref bool Cancel)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).NewWindow2(ref ppDisp, ref Cancel);
        }

        [DispId(273)]
        void DWebBrowserEvents2.NewWindow3(
            [In, Out] ref object? ppDisp, [In, Out] ref bool Cancel, [In] uint dwFlags, [In] string? bstrUrlContext,
            [In] string? bstrUrl)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).NewWindow3(ref ppDisp, ref Cancel, dwFlags, bstrUrlContext, bstrUrl);
        }

        /// <summary>
        /// These visibility notifications carry no DispId attribute here and forward in the same
        /// way as the other events.
        /// </summary>
        void DWebBrowserEvents2.OnFullScreen(bool FullScreen)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).OnFullScreen(FullScreen);
        }

        void DWebBrowserEvents2.OnMenuBar(bool MenuBar)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).OnMenuBar(MenuBar);
        }

        void DWebBrowserEvents2.OnQuit()
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).OnQuit();
        }

        void DWebBrowserEvents2.OnStatusBar(bool StatusBar)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).OnStatusBar(StatusBar);
        }

        void DWebBrowserEvents2.OnTheaterMode(bool TheaterMode)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).OnTheaterMode(TheaterMode);
        }

        void DWebBrowserEvents2.OnToolBar(bool ToolBar)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).OnToolBar(ToolBar);
        }

        void DWebBrowserEvents2.OnVisible(bool Visible)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).OnVisible(Visible);
        }

        [DispId(227)]
        void DWebBrowserEvents2.UpdatePageStatus(object? pDisp, ref object nPage, ref object fDone)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).UpdatePageStatus(pDisp, ref nPage, ref fDone);
        }

        [DispId(225)]
        void DWebBrowserEvents2.PrintTemplateInstantiation(object? pDisp)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).PrintTemplateInstantiation(pDisp);
        }

        [DispId(226)]
        void DWebBrowserEvents2.PrintTemplateTeardown(object? pDisp)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).PrintTemplateTeardown(pDisp);
        }

        [DispId(272)]
        void DWebBrowserEvents2.PrivacyImpactedStateChange(bool bImpacted)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).PrivacyImpactedStateChange(bImpacted);
        }

        [DispId(108)]
        void DWebBrowserEvents2.ProgressChange(int Progress, int ProgressMax)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).ProgressChange(Progress, ProgressMax);
        }

        [DispId(112)]
        void DWebBrowserEvents2.PropertyChange(string? szProperty)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).PropertyChange(szProperty);
        }

        [DispId(269)]
        void DWebBrowserEvents2.SetSecureLockIcon([In] int SecureLockIcon)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).SetSecureLockIcon(SecureLockIcon);
        }

        [DispId(102)]
        void DWebBrowserEvents2.StatusTextChange(string Text)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).StatusTextChange(Text);
        }

        [DispId(113)]
        void DWebBrowserEvents2.TitleChange(string Text)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).TitleChange(Text);
        }

        /// <summary>
        /// This public method shares dispatch id 263 with the explicit WindowClosing member. It
        /// calls the handler's DISPATCH_WindowClosing method rather than its DWebBrowserEvents2
        /// implementation.
        /// </summary>
        [DispId(263)]
        public void DISPATCH_WindowClosing([In] bool IsChildWindow, [In, Out] ref bool Cancel)
        {
            _dWebBrowserEvents2Handler.DISPATCH_WindowClosing(IsChildWindow, ref Cancel);
        }

        [DispId(263)]
        void DWebBrowserEvents2.WindowClosing([In] bool IsChildWindow, [In, Out] ref bool Cancel)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).WindowClosing(IsChildWindow, ref Cancel);
        }

        [DispId(267)]
        void DWebBrowserEvents2.WindowSetHeight(int Height)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).WindowSetHeight(Height);
        }

        [DispId(264)]
        void DWebBrowserEvents2.WindowSetLeft(int Left)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).WindowSetLeft(Left);
        }

        [DispId(262)]
        void DWebBrowserEvents2.WindowSetResizable([In] bool Resizable)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).WindowSetResizable(Resizable);
        }

        [DispId(265)]
        void DWebBrowserEvents2.WindowSetTop(int Top)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).WindowSetTop(Top);
        }

        [DispId(266)]
        void DWebBrowserEvents2.WindowSetWidth(int Width)
        {
            ((DWebBrowserEvents2)_dWebBrowserEvents2Handler).WindowSetWidth(Width);
        }

        /// <summary>
        /// Drag-and-drop callbacks go to the drop-target helper, which sets pdwEffect.
        /// </summary>
        int IDropTarget.DragEnter(ComTypes.IDataObject? pDataObj, uint grfKeyState, tagPOINT pt, ref uint pdwEffect)
        {
            return ((IDropTarget)_dropTarget).DragEnter(pDataObj, grfKeyState, pt, ref pdwEffect);
        }

        int IDropTarget.DragOver(uint grfKeyState, tagPOINT pt, ref uint pdwEffect)
        {
            return ((IDropTarget)_dropTarget).DragOver(grfKeyState, pt, ref pdwEffect);
        }

        int IDropTarget.DragLeave()
        {
            return ((IDropTarget)_dropTarget).DragLeave();
        }

        int IDropTarget.Drop(ComTypes.IDataObject? pDataObj, uint grfKeyState, tagPOINT pt, ref uint pdwEffect)
        {
            return ((IDropTarget)_dropTarget).Drop(pDataObj, grfKeyState, pt, ref pdwEffect);
        }

        /// <summary>
        /// Command queries and executions go to the command-target helper, which is also the source
        /// of the ScriptError event.
        /// </summary>
        int IOleCommandTarget.QueryStatus(IntPtr pguidCmdGroup, uint cCmds, ref tagOLECMD prgCmds, IntPtr pCmdText)
        {
            return ((IOleCommandTarget)_oleCommandTarget).QueryStatus(pguidCmdGroup, cCmds, ref prgCmds, pCmdText);
        }

        int IOleCommandTarget.Exec(IntPtr pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            return ((IOleCommandTarget)_oleCommandTarget).Exec(pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
        }

        /// <summary>
        /// QueryService goes to the service-provider helper, which was built with this instance for
        /// each of its arguments.
        /// </summary>
        int IServiceProvider.QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            return ((IServiceProvider)_serviceProvider).QueryService(ref guidService, ref riid, out ppvObject);
        }

        /// <summary>
        /// Both IHttpSecurity members go to the HTTP security helper, which is also the source of
        /// SecurityProblem.
        /// </summary>
        int IHttpSecurity.GetWindow(ref Guid rguidReason, ref IntPtr phwnd)
        {
            return ((IHttpSecurity)_httpSecurity).GetWindow(ref rguidReason, ref phwnd);
        }

        int IHttpSecurity.OnSecurityProblem(uint dwProblem)
        {
            return ((IHttpSecurity)_httpSecurity).OnSecurityProblem(dwProblem);
        }

        /// <summary>
        /// The binding-UI window request goes to its helper, which wraps the UI handler.
        /// </summary>
        int IWindowForBindingUI.GetWindow(ref Guid rguidReason, ref IntPtr phwnd)
        {
            return ((IWindowForBindingUI)_windowForBindingUI).GetWindow(ref rguidReason, ref phwnd);
        }

        /// <summary>
        /// Decisions about new windows are left entirely to the new-window manager helper.
        /// </summary>
        int INewWindowManager.EvaluateNewWindow(
            string? pszUrl, string? pszName, string? pszUrlContext, string? pszFeatures, bool fReplace, uint dwFlags,
            uint dwUserActionTime)
        {
            return ((INewWindowManager)_newWindowManager).EvaluateNewWindow(
                pszUrl, pszName, pszUrlContext, pszFeatures, fReplace, dwFlags, dwUserActionTime);
        }

        /// <summary>
        /// The window, user name and password are raw pointers passed by reference. The
        /// authentication helper fills them in, and it is also the source of the Authenticate
        /// event.
        /// </summary>
        int IAuthenticate.Authenticate(ref IntPtr phwnd, ref IntPtr pszUsername, ref IntPtr pszPassword)
        {
            return ((IAuthenticate)_authenticate).Authenticate(ref phwnd, ref pszUsername, ref pszPassword);
        }

        /// <summary>
        /// Every IInternetSecurityManager member returns the security-manager helper's HRESULT
        /// unchanged.
        /// </summary>
        int IInternetSecurityManager.SetSecuritySite(IntPtr pSite)
        {
            return ((IInternetSecurityManager)_internetSecurityManager).SetSecuritySite(pSite);
        }

        int IInternetSecurityManager.GetSecuritySite(out IntPtr pSite)
        {
            return ((IInternetSecurityManager)_internetSecurityManager).GetSecuritySite(out pSite);
        }

        int IInternetSecurityManager.MapUrlToZone(string? pwszUrl, out uint pdwZone, uint dwFlags)
        {
            return ((IInternetSecurityManager)_internetSecurityManager).MapUrlToZone(pwszUrl, out pdwZone, dwFlags);
        }

        int IInternetSecurityManager.GetSecurityId(string? pwszUrl, IntPtr pbSecurityId, ref uint pcbSecurityId, ref uint dwReserved)
        {
            return ((IInternetSecurityManager)_internetSecurityManager).GetSecurityId(pwszUrl, pbSecurityId, ref pcbSecurityId, ref dwReserved);
        }

        int IInternetSecurityManager.ProcessUrlAction(string? pwszUrl, uint dwAction, IntPtr pPolicy, uint cbPolicy,
            IntPtr pContext, uint cbContext, uint dwFlags, uint dwReserved)
        {
            return ((IInternetSecurityManager)_internetSecurityManager).ProcessUrlAction(
                pwszUrl, dwAction, pPolicy, cbPolicy, pContext, cbContext, dwFlags, dwReserved);
        }

        int IInternetSecurityManager.QueryCustomPolicy(string? pwszUrl, ref Guid guidKey, out IntPtr ppPolicy, out uint pcbPolicy, IntPtr pContext,
            uint cbContext, uint dwReserved)
        {
            return ((IInternetSecurityManager)_internetSecurityManager).QueryCustomPolicy(
                pwszUrl, ref guidKey, out ppPolicy, out pcbPolicy, pContext, cbContext, dwReserved);
        }

        int IInternetSecurityManager.SetZoneMapping(uint dwZone, string? lpszPattern, uint dwFlags)
        {
            return ((IInternetSecurityManager)_internetSecurityManager).SetZoneMapping(dwZone, lpszPattern, dwFlags);
        }

        int IInternetSecurityManager.GetZoneMappings(uint dwZone, out ComTypes.IEnumString? ppenumString, uint dwFlags)
        {
            return ((IInternetSecurityManager)_internetSecurityManager).GetZoneMappings(dwZone, out ppenumString, dwFlags);
        }

        /// <summary>
        /// The focus-protection helper decides whether the page may take focus by writing to
        /// pfAllow.
        /// </summary>
        void IProtectFocus.AllowFocusChange(ref bool pfAllow)
        {
            ((IProtectFocus)_protectFocus).AllowFocusChange(ref pfAllow);
        }

        /// <summary>
        /// Script window move and resize requests go to the window-services helper.
        /// </summary>
        void IHTMLOMWindowServices.moveTo(int x, int y)
        {
            ((IHTMLOMWindowServices)_htmlomWindowServices).moveTo(x, y);
        }

        void IHTMLOMWindowServices.moveBy(int x, int y)
        {
            ((IHTMLOMWindowServices)_htmlomWindowServices).moveBy(x, y);
        }

        void IHTMLOMWindowServices.resizeTo(int x, int y)
        {
            ((IHTMLOMWindowServices)_htmlomWindowServices).resizeTo(x, y);
        }

        void IHTMLOMWindowServices.resizeBy(int x, int y)
        {
            ((IHTMLOMWindowServices)_htmlomWindowServices).resizeBy(x, y);
        }

        /// <summary>
        /// The HTML event callback helper decides the boolean result.
        /// </summary>
        bool IHTMLEventCallBack.HandleHTMLEvent(HTMLEventType eventType, HTMLEventDispIds eventDispId, IHTMLEventObj pEvtObj)
        {
            return ((IHTMLEventCallBack)_htmlEventCallBack).HandleHTMLEvent(eventType, eventDispId, pEvtObj);
        }

        /// <summary>
        /// Converts the window's client rectangle into an origin-based one whose Right and Bottom
        /// hold the width and height. For example, {Left=10, Top=5, Right=210, Bottom=105} becomes
        /// {0, 0, 200, 100}.
        /// </summary>
        private static tagRECT GetCurrentControlRect(IntPtr handle)
        {
            WinApis.GetClientRect(handle, out var controlRect);
            controlRect.Right -= controlRect.Left;
            controlRect.Bottom -= controlRect.Top;
            controlRect.Left = 0;
            controlRect.Top = 0;

            return controlRect;
        }

        /// <summary>
        /// Must be called once the host window handle exists. It computes the client rectangle,
        /// stores it, sets the control's object rectangle and in-place activates the control with
        /// this instance as site. It then navigates, calls the UI handler's WBIEServerHandle and
        /// only then sets IsInitialised, which completes Initialized.
        /// </summary>
        public void WindowHandleCreated(string? url)
        {
            var scaledControlRect = GetCurrentControlRect(_handleHolder.Handle);

            _controlRect = scaledControlRect;
            _oleInPlaceObjectWrapper.SetObjectRect(scaledControlRect);
            // In-place activation within the host window, using the same rectangle that was just
            // set as the object rectangle.
            _oleObjectWrapper.DoOleVerb(scaledControlRect, this, _handleHolder.Handle, OLEDOVERB.OLEIVERB_INPLACEACTIVATE);

            // Calls the wrapper directly, because the public Navigate would be ignored while
            // IsInitialised is still false. A null or empty url loads "about:blank".
            _webBrowser2.Navigate(!string.IsNullOrEmpty(url) ? url : Url);

            _docHostUIHandler.WBIEServerHandle();
            // Set last, so that code waiting on Initialized runs only after activation and the
            // first navigation have been issued.
            IsInitialised = true;
        }

        /// <summary>
        /// Ignored until WindowHandleCreated has completed.
        /// </summary>
        public void Navigate(string URL)
        {
            if (IsInitialised)
            {
                _webBrowser2.Navigate(URL);
            }
        }

        /// <summary>
        /// Sets the focus to the hwnd of the browser.
        /// </summary>
        public void SetFocus()
        {
            // Does nothing before initialisation, because _controlRect and the in-place activation
            // are not yet set up.
            if (!IsInitialised)
            {
                return;
            }

            // UI-activates the control with the last stored rectangle, then gives the browser
            // keyboard focus through the wrapper.
            _oleObjectWrapper.DoOleVerb(_controlRect, this, _handleHolder.Handle, OLEDOVERB.OLEIVERB_UIACTIVATE);
            _webBrowser2.Focus();
        }

        /// <summary>
        /// Releases all resources used by this class.
        /// </summary>
        public void Dispose()
        {
            // Idempotent: only the first call releases anything.
            if (_disposed)
            {
                return;
            }

            // Set before any release, so a re-entrant call during disposal returns at once.
            _disposed = true;

            // DWebBrowserEvents2 connection point.
            if (_connectionPointContainer != null)
            {
                // Detaches this sink with the cookie from the constructor before the container
                // wrapper itself is disposed.
                _connectionPointContainer.UnAdvise<DWebBrowserEvents2>(_connectionPointCookie);
                _connectionPointContainer.Dispose();
            }

            // The interface wrappers are disposed before the root object is released.
            _oleInPlaceObjectWrapper.Dispose();

            if (_oleObjectWrapper != null)
            {
                _oleObjectWrapper.Dispose();
            }

            _oleWindowWrapper.Dispose();
            _oleCommandTargetWrapper.Dispose();
            _webBrowser2.Dispose();

            // MUST perform Marshal.ReleaseComObject on root object to release COM interface pointer values.
            Marshal.ReleaseComObject(_rootComObject);
            _rootComObject = null;
        }

        /// <summary>
        /// Ignored before initialisation. Otherwise it re-reads the client size, stores it for
        /// later verbs and passes the same rectangle as both the position and the clip rectangle.
        /// The returned HRESULT is discarded.
        /// </summary>
        public void HandleResize()
        {
            if (IsInitialised)
            {
                var scaledRect = GetCurrentControlRect(_handleHolder.Handle);

                _controlRect = scaledRect;
                _ = _oleInPlaceObjectWrapper.ComObject.SetObjectRects(ref scaledRect, ref scaledRect);
            }
        }

        /// <summary>
        /// Applies the show or hide verb with the stored rectangle. It does nothing before
        /// initialisation.
        /// </summary>
        public void SetVisibility(bool visible)
        {
            if (!IsInitialised)
            {
                return;
            }

            _oleObjectWrapper.DoOleVerb(_controlRect, this, _handleHolder.Handle, visible ? OLEDOVERB.OLEIVERB_SHOW : OLEDOVERB.OLEIVERB_HIDE);
        }

        /// <summary>
        /// Reloads the current page, but only once initialised.
        /// </summary>
        public void Refresh()
        {
            if (IsInitialised)
            {
                _webBrowser2.ComObject.Refresh();
            }
        }

        /// <summary>
        /// Returns the outer text of the document element. With bTopLevel true this is the
        /// browser's own document, and with false it is the innermost active frame document found
        /// by GetActiveDocument. An empty string is returned before initialisation or when there is
        /// no document that supports IHTMLDocument3.
        /// </summary>
        public string GetText(bool bTopLevel)
        {
            if (!IsInitialised)
            {
                return string.Empty;
            }

            if (_webBrowser2 == null)
            {
                return string.Empty;
            }

            IHTMLDocument3 doc = null;

            if (bTopLevel)
            {
                doc = _webBrowser2.ComObject.Document as IHTMLDocument3;

                if (doc != null)
                {
                    return doc.documentElement.outerText;
                }
            }
            else
            {
                doc = GetActiveDocument() as IHTMLDocument3;

                if (doc != null)
                {
                    return doc.documentElement.outerText;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// This method takes a string and constructs a regular text stream (an ISTream object) 
        /// from it; it then loads this text stream into the browser. The string can contain HTML.
        /// </summary>
        /// <param name="html"> to be loaded into the browser</param>
        /// <returns> whether or not the HTML was loaded into the browser</returns>
        public bool LoadHtmlIntoBrowser(string html)
        {
            // Not gated by IsInitialised, but it needs an existing Document, such as the one from
            // the first navigation in WindowHandleCreated. An empty html string returns false.
            bool result = false; // initialize to failure

            if (_webBrowser2 == null ||
                _webBrowser2.ComObject.Document == null ||
                html.Length == 0)
            {
                return result;
            }

            ComTypes.IStream stream = null;

            // Copies the string into global memory and wraps it in a COM stream. The true argument
            // tells the stream to free that memory on release. A failure HRESULT or a null stream
            // returns false.
            if (WinApis.CreateStreamOnHGlobal(Marshal.StringToHGlobalAuto(html), true, out stream) != 0 || stream == null)
            {
                return result;
            }

            IPersistStreamInit psi = _webBrowser2.ComObject.Document as IPersistStreamInit;

            if (psi != null)
            {
                // InitNew resets the document before Load reads the stream contents into it. The
                // result is true only when the document supports IPersistStreamInit.
                psi.InitNew();
                psi.Load(stream);
                psi = null;
                result = true;
            }

            stream = null;

            return result;
        }

        /// <summary>
        /// Returns the document that currently has focus, descending through frames. It returns
        /// null if there is no document that supports IHTMLDocument2, and the top document when
        /// that is not a frameset or has no active element. For a frameset whose active element is
        /// a frame, the loop takes that frame's browser document and repeats with its active
        /// element, stopping when the active element is not a browser or when a document or element
        /// is missing.
        /// </summary>
        public IHTMLDocument2 GetActiveDocument()
        {
            IHTMLDocument2 doc = null;
            IHTMLElement element = null;
            IWebBrowser2 pWB = null;

            if (_webBrowser2 == null)
            {
                return doc;
            }

            doc = _webBrowser2.ComObject.Document as IHTMLDocument2;
            if (doc == null)
            {
                return doc;
            }
            if (!IsWBFrameset(doc))
            {
                return doc;
            }
            element = doc.activeElement;

            if (element == null)
            {
                return doc;
            }
            // GetIUnknownForObject adds a reference, which is released right after QueryInterface.
            // A zero pointer from QueryInterface means the active element does not host a browser.
            IntPtr hTemp = Marshal.GetIUnknownForObject(element);
            if (hTemp != IntPtr.Zero)
            {
                IntPtr p = IntPtr.Zero;
                Marshal.QueryInterface(hTemp, ref Iid_Clsids.IID_IWebBrowser2, out p);
                Marshal.Release(hTemp);
                // Each pass wraps the IWebBrowser2 pointer in a managed object and releases the
                // raw pointer. It then moves doc one frame deeper, so the loop ends with doc
                // holding the deepest document reached.
                while (p != IntPtr.Zero)
                {
                    pWB = Marshal.GetObjectForIUnknown(p) as IWebBrowser2;
                    Marshal.Release(p);
                    p = IntPtr.Zero;
                    if (pWB == null)
                    {
                        break;
                    }

                    doc = pWB.Document as IHTMLDocument2;

                    if (doc == null)
                    {
                        break;
                    }
                    element = doc.activeElement;

                    if (element == null)
                    {
                        break;
                    }
                    // Repeats the QueryInterface on the new active element. If that fails, p stays
                    // zero and the loop ends.
                    hTemp = Marshal.GetIUnknownForObject(element);
                    if (hTemp != IntPtr.Zero)
                    {
                        Marshal.QueryInterface(hTemp, ref Iid_Clsids.IID_IWebBrowser2, out p);
                    }
                    Marshal.Release(hTemp);
                }
            }

            return doc;
        }

        #region IsWBFrameset

        /// <summary>
        /// Applies the same body test as the document overload, to the document of the given
        /// browser. A browser without an IHTMLDocument2 document counts as a frameset.
        /// </summary>
        private bool IsWBFrameset(IWebBrowser2 pWB)
        {
            bool bResult = true;
            IHTMLDocument2 doc = pWB.Document as IHTMLDocument2;
            if (doc == null)
            {
                return bResult;
            }
            IHTMLElement body = doc.body;

            if (body != null)
            {
                IntPtr hTemp = Marshal.GetIUnknownForObject(body);
                IntPtr p = IntPtr.Zero;
                if (hTemp != IntPtr.Zero)
                {
                    Marshal.QueryInterface(hTemp, ref Iid_Clsids.IID_IHTMLBodyElement, out p);
                    Marshal.Release(hTemp);
                    if (p != IntPtr.Zero)
                    {
                        bResult = false;
                        Marshal.Release(p);
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// Returns false only when the document's body element answers QueryInterface for
        /// IHTMLBodyElement. A null document, a null body, or a body element of another kind (as in
        /// a frameset document) gives true.
        /// </summary>
        private bool IsWBFrameset(IHTMLDocument2 doc2)
        {
            bool bResult = true;
            if (doc2 == null)
            {
                return bResult;
            }
            IHTMLElement body = doc2.body;

            if (body != null)
            {
                IntPtr hTemp = Marshal.GetIUnknownForObject(body);
                IntPtr p = IntPtr.Zero;
                if (hTemp != IntPtr.Zero)
                {
                    // Both raw references, from GetIUnknownForObject and from a successful
                    // QueryInterface, are released here, so no extra COM reference survives this
                    // test.
                    Marshal.QueryInterface(hTemp, ref Iid_Clsids.IID_IHTMLBodyElement, out p);
                    Marshal.Release(hTemp);
                    if (p != IntPtr.Zero)
                    {
                        bResult = false;
                        Marshal.Release(p);
                    }
                }
            }
            return bResult;
        }

        #endregion
    }
}
