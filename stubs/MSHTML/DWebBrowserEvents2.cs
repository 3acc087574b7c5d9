// Stand-in for the MSHTML browser-hosting interop: the web browser control's event dispinterface
// DWebBrowserEvents2 (exdisp.idl), which the host implements as its event sink, by its own dispatch ids.
using System.Runtime.InteropServices;

namespace MSHTML
{
    [ComImport]
    [Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        [DispId(250)]
        void BeforeNavigate2([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object URL, [In] ref object Flags,
            [In] ref object TargetFrameName, [In] ref object PostData, [In] ref object Headers, [In, Out] ref bool Cancel);

        [DispId(268)]
        void ClientToHostWindow([In, Out] ref int CX, [In, Out] ref int CY);

        [DispId(105)]
        void CommandStateChange([In] int Command, [In] bool Enable);

        [DispId(259)]
        void DocumentComplete([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object URL);

        [DispId(106)]
        void DownloadBegin();

        [DispId(104)]
        void DownloadComplete();

        [DispId(270)]
        void FileDownload([In] bool ActiveDocument, [In, Out] ref bool Cancel);

        [DispId(252)]
        void NavigateComplete2([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object URL);

        [DispId(271)]
        void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object URL, [In] ref object Frame,
            [In] ref object StatusCode, [In, Out] ref bool Cancel);

        [DispId(251)]
        void NewWindow2([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool Cancel);

        [DispId(273)]
        void NewWindow3([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool Cancel, [In] uint dwFlags,
            [In, MarshalAs(UnmanagedType.BStr)] string bstrUrlContext, [In, MarshalAs(UnmanagedType.BStr)] string bstrUrl);

        [DispId(258)]
        void OnFullScreen([In] bool FullScreen);

        [DispId(256)]
        void OnMenuBar([In] bool MenuBar);

        [DispId(253)]
        void OnQuit();

        [DispId(257)]
        void OnStatusBar([In] bool StatusBar);

        [DispId(260)]
        void OnTheaterMode([In] bool TheaterMode);

        [DispId(255)]
        void OnToolBar([In] bool ToolBar);

        [DispId(254)]
        void OnVisible([In] bool Visible);

        [DispId(227)]
        void UpdatePageStatus([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object nPage, [In] ref object fDone);

        [DispId(225)]
        void PrintTemplateInstantiation([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp);

        [DispId(226)]
        void PrintTemplateTeardown([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp);

        [DispId(272)]
        void PrivacyImpactedStateChange([In] bool bImpacted);

        [DispId(108)]
        void ProgressChange([In] int Progress, [In] int ProgressMax);

        [DispId(112)]
        void PropertyChange([In, MarshalAs(UnmanagedType.BStr)] string szProperty);

        [DispId(269)]
        void SetSecureLockIcon([In] int SecureLockIcon);

        [DispId(102)]
        void StatusTextChange([In, MarshalAs(UnmanagedType.BStr)] string Text);

        [DispId(113)]
        void TitleChange([In, MarshalAs(UnmanagedType.BStr)] string Text);

        [DispId(263)]
        void WindowClosing([In] bool IsChildWindow, [In, Out] ref bool Cancel);

        [DispId(267)]
        void WindowSetHeight([In] int Height);

        [DispId(264)]
        void WindowSetLeft([In] int Left);

        [DispId(262)]
        void WindowSetResizable([In] bool Resizable);

        [DispId(265)]
        void WindowSetTop([In] int Top);

        [DispId(266)]
        void WindowSetWidth([In] int Width);
    }
}
