using System;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Holds informations about a native handle host
    /// </summary>
    public class NativeHandleHostDescriptor
    {
        /// <summary>
        /// Local holder, not a data contract. From NativeHandleHostFactory, Anchor is the opened
        /// ServiceHost: disposing it closes the host, which then disposes the service.
        /// </summary>
        public NativeHandleHostDescriptor(string hostAddress, IDisposable anchor, ClientServiceExtensionDescriptor[] extensionDescriptors)
        {
            HostAddress = hostAddress;
            Anchor = anchor;
            ExtensionDescriptors = extensionDescriptors;
        }

        /// <summary>
        /// Address of the <see cref="INativeHandleContractService"/>
        /// </summary>
        public string HostAddress { get; private set; }

        /// <summary>
        /// Anchor to be hold by the client until views are still used
        /// </summary>
        public IDisposable Anchor { get; private set; }

        /// <summary>
        /// Extensions of the native handle
        /// </summary>
        public ClientServiceExtensionDescriptor[] ExtensionDescriptors { get; private set; }
    }
}
