// Stand-in for WUApiInterop (Windows Update Agent type library): the UpdateSession coclass and its
// IUpdateSession3 interface. On Windows "new UpdateSessionClass()" creates the agent's COM object;
// the project calls none of the interface's members, so none are declared.
using System.Runtime.InteropServices;

namespace WUApiInterop
{
    [ComImport]
    [Guid("918EFD1E-B5D8-4C90-8540-AEB9BDC56F9D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUpdateSession3
    {
    }

    [ComImport]
    [Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE")]
    [ClassInterface(ClassInterfaceType.None)]
    public class UpdateSessionClass : IUpdateSession3
    {
    }
}
