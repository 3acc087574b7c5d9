/*
 * An immutable, data-contract log record holding a scope id, a provider proxy id and a permission
 * string. All three are required elements, read and written through the private readonly fields.
 */
using BrariVan.Common;
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    /// <summary>
    /// A logging entry for starting observable expressing a permission.
    /// </summary>
    [DataContract(Name = "StartObservablePermission", Namespace = "GarlaTro")]
    public sealed class StartObservablePermissionLoggingEntry : BaseLoggingEntry
    {
        /// <summary>
        /// The serialized order is ScopeId, ProviderProxyId, Permission, but the constructor takes
        /// providerProxyId before scopeId. Both are ints, so swapped arguments still compile.
        /// </summary>
        [DataMember(Name = "ScopeId", IsRequired = true, Order = 0)] private readonly int _scopeId;
        [DataMember(Name = "ProviderProxyId", IsRequired = true, Order = 1)] private readonly int _providerProxyId;
        [DataMember(Name = "Permission", IsRequired = true, Order = 2)] private readonly string _permission;

        public StartObservablePermissionLoggingEntry(int id, TimeSpan stamp, int providerProxyId, int scopeId, string permission)
            : base(id, stamp)
        {
            // DataContractSerializer builds instances without calling this constructor, so this
            // null guard applies only to entries created in code.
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
