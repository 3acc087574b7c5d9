// Stand-in for Microsoft.mshtml (MSHTML type library interop): IHTMLElement, called through IDispatch;
// only the member the project reads is declared.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLElement
    {
        [DispId(-2147417083)]
        string outerText { get; }
    }
}
