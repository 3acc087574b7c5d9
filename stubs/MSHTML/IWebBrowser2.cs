// Stand-in for the MSHTML browser-hosting interop: the web browser control's IWebBrowser2, called through
// IDispatch. Only the member the project calls is declared.
using System.Runtime.InteropServices;

namespace MSHTML
{
    [ComImport]
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowser2
    {
        [DispId(203)]
        object Document { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
    }
}
