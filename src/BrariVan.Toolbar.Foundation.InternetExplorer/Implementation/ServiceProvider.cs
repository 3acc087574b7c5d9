/*
 * Answers IServiceProvider.QueryService from a table built once in the constructor, which pairs
 * each service interface type with the host object behind it. Lookup is a linear scan, and the
 * first entry whose GUID equals both requested ids is handed out as a COM interface pointer.
 */
using System;
using System.Runtime.InteropServices;
using MSHTML;
using IServiceProvider = BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop.IServiceProvider;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's COM IServiceProvider: each service the browser asks for is the host object behind
    /// that service's interface, whose id is also the service id. Any other service or interface is
    /// refused.
    /// </summary>
    public class ServiceProvider : IServiceProvider
    {
        private readonly (Type Interface, object Service)[] _services;

        public ServiceProvider(
            IHttpSecurity httpSecurity, IWindowForBindingUI windowForBindingUI, INewWindowManager newWindowManager,
            IAuthenticate authenticate, IInternetSecurityManager internetSecurityManager, IProtectFocus protectFocus,
            IHTMLOMWindowServices htmlomWindowServices)
        {
            _services = new (Type, object)[]
            {
                (typeof(IHttpSecurity), httpSecurity),
                (typeof(IWindowForBindingUI), windowForBindingUI),
                (typeof(INewWindowManager), newWindowManager),
                (typeof(IAuthenticate), authenticate),
                (typeof(IInternetSecurityManager), internetSecurityManager),
                (typeof(IProtectFocus), protectFocus),
                (typeof(IHTMLOMWindowServices), htmlomWindowServices),
            };
        }

        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            foreach (var (serviceInterface, service) in _services)
            {
                // Both ids must equal the entry's GUID. For example, asking for IAuthenticate's
                // service id with IUnknown as riid matches no entry and is refused, even though
                // the object is in the table.
                if (serviceInterface.GUID == guidService && serviceInterface.GUID == riid)
                {
                    // The pointer comes from GetComInterfaceForObject for that interface type and
                    // carries a reference for the caller. A null service in the table makes this
                    // call throw instead of being refused.
                    ppvObject = Marshal.GetComInterfaceForObject(service, serviceInterface);
                    return HResults.S_OK;
                }
            }

            // Reached when no entry matched; the out pointer is zeroed so the caller never sees an
            // undefined value.
            ppvObject = IntPtr.Zero;
            return HResults.E_NOINTERFACE;
        }
    }
}
