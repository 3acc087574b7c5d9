// Stand-in for the MSHTML browser-hosting interop: the web browser control's IWebBrowser2, called through
// IDispatch. Only the members the project calls are declared, by their dispatch ids.
using System.Runtime.InteropServices;

namespace MSHTML
{
    [ComImport]
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowser2
    {
        [DispId(104)]
        void Navigate([MarshalAs(UnmanagedType.BStr)] string URL, [In] ref object Flags, [In] ref object TargetFrameName,
            [In] ref object PostData, [In] ref object Headers);

        [DispId(-550)]
        void Refresh();

        [DispId(203)]
        object Document { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(211)]
        string LocationURL { [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(551)]
        bool Silent { get; set; }

        [DispId(552)]
        bool RegisterAsBrowser { get; set; }

        [DispId(553)]
        bool RegisterAsDropTarget { get; set; }
    }
}
