// Stand-in for Microsoft.mshtml (MSHTML type library interop): the HTML document interface. The project
// tests a document for it and calls the document through IDispatch; only the members it reads are declared.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        [DispId(1004)]
        IHTMLElement body { get; }

        [DispId(1005)]
        IHTMLElement activeElement { get; }
    }
}
