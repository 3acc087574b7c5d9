/*
 * Log entry that links a provider evaluation to a provider proxy by the proxy's id.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "ProviderToProxy", Namespace = "GarlaTro")]
    public sealed class ProviderToProxyLoggingEntry : BaseLoggingEntry
    {
        [DataMember(Name = "ProviderProxyId", Order = 0, IsRequired = true)]
        private readonly int _providerProxyId;

        /// <summary>
        /// The parameter order is id, providerProxyId, stamp, unlike the other entries where stamp
        /// comes second, so swapped int arguments still compile.
        /// </summary>
        public ProviderToProxyLoggingEntry(int id, int providerProxyId, TimeSpan stamp) : base(id, stamp)
        {
            _providerProxyId = providerProxyId;
        }

        public int ProviderProxyId
        {
            get { return _providerProxyId; }
        }
    }
}
