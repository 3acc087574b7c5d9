// Stand-in for Microsoft.mshtml (MSHTML type library interop): IHTMLDocument3, called through IDispatch;
// only the member the project reads is declared.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [Guid("3050F485-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument3
    {
        [DispId(1075)]
        IHTMLElement documentElement { get; }
    }
}
