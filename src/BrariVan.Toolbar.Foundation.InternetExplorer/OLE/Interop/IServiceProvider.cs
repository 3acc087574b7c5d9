using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// The COM IServiceProvider (servprov.h), through which the browser asks its site for services.
    /// </summary>
    [ComImport]
    [Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IServiceProvider
    {
        [PreserveSig]
        int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject);
    }
}
