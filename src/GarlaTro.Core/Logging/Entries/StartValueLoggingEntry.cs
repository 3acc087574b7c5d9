/*
 * An immutable, data-contract log record holding a provider proxy id, a scope id and a
 * prerequisite name. All three are required and serialized from the private readonly fields.
 */
using BrariVan.Common;
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    /// <summary>
    /// A logging entry for starting a value.
    /// </summary>
    [DataContract(Name = "StartValue", Namespace = "GarlaTro")]
    public sealed class StartValueLoggingEntry : BaseLoggingEntry
    {
        /// <summary>
        /// Here the serialized order matches the constructor's parameter order: provider proxy id,
        /// then scope id, then prerequisite. This differs from the permission entries, which put
        /// ScopeId first.
        /// </summary>
        [DataMember(Name = "ProviderProxyId", IsRequired = true, Order = 0)] private readonly int _providerProxyId;
        [DataMember(Name = "ScopeId", IsRequired = true, Order = 1)] private readonly int _scopeId;
        [DataMember(Name = "Prerequisite", IsRequired = true, Order = 2)] private readonly string _prerequisite;

        public StartValueLoggingEntry(int id, TimeSpan stamp, int providerProxyId, int scopeId, string prerequisite)
            : base(id, stamp)
        {
            // Only the prerequisite string is checked; both ids accept any int value.
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
            

            _providerProxyId = providerProxyId;
            _scopeId = scopeId;
            _prerequisite = prerequisite;
        }

        public int ProviderProxyId
        {
            get { return _providerProxyId; }
        }

        public int ScopeId
        {
            get { return _scopeId; }
        }

        public string Prerequisite
        {
            get { return _prerequisite; }
        }
    }
}
