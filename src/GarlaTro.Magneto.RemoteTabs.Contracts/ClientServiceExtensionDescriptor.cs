using System.Runtime.Serialization;
using BrariVan.Common;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Contains informations about a <see cref="IClientServiceExtension"/> that are needed to create a client-side instance
    /// </summary>
    [DataContract]
    public class ClientServiceExtensionDescriptor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientServiceExtensionDescriptor"/> class.
        /// </summary>
        public ClientServiceExtensionDescriptor(string serviceType, string address)
        {
            // The client needs both values to build its proxy, so an empty type name or address is
            // rejected here instead of failing later on connect.
            Guard.ArgumentIsNotEmpty(serviceType, nameof(serviceType));
            Guard.ArgumentIsNotEmpty(address, nameof(address));

            ServiceType = serviceType;
            Address = address;
        }

        /// <summary>
        ///.NET type of the service
        /// </summary>
        [DataMember]
        public string ServiceType { get; private set; }

        /// <summary>
        /// IPC address of the service
        /// </summary>
        [DataMember]
        public string Address { get; private set; }
    }
}
