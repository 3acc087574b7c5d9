/*
 * An immutable, data-contract log record holding a scope id, a provider proxy id and a permission
 * string. All three are required and serialized from the private readonly fields.
 */
using BrariVan.Common;
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    /// <summary>
    /// A logging entry for starting a permission.
    /// </summary>
    [DataContract(Name = "StartPermission", Namespace = "GarlaTro")]
    public sealed class StartPermissionLoggingEntry : BaseLoggingEntry
    {
        [DataMember(Name = "ScopeId", IsRequired = true, Order = 0)] private readonly int _scopeId;
        /// <summary>
        /// The serialized order puts ScopeId before ProviderProxyId, the reverse of the
        /// constructor's parameter order. Both are ints, so swapped arguments would not be caught
        /// by the compiler.
        /// </summary>
        [DataMember(Name = "ProviderProxyId", IsRequired = true, Order = 1)] private readonly int _providerProxyId;
        [DataMember(Name = "Permission", IsRequired = true, Order = 2)] private readonly string _permission;

        public StartPermissionLoggingEntry(int id, TimeSpan stamp, int providerProxyId, int scopeId, string permission)
            : base(id, stamp)
        {
            // Only permission is null-checked, and only for instances built through this
            // constructor rather than by deserialization.
            Guard.ArgumentIsNotNull(permission, nameof(permission));

            _providerProxyId = providerProxyId;
            _scopeId = scopeId;
            _permission = permission;
        }

        public int ScopeId
        {
            get { return _scopeId; }
        }

        public int ProviderProxyId
        {
            get { return _providerProxyId; }
        }

        public string Permission
        {
            get { return _permission; }
        }
    }
}
