/*
 * An immutable, data-contract log record with a required scope id followed by a required
 * permission string. Its fields are serialized directly in Order sequence.
 */
using BrariVan.Common;
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    /// <summary>
    /// A logging entry for starting a permission expression.
    /// </summary>
    [DataContract(Name = "StartPermissionExpression", Namespace = "GarlaTro")]
    public sealed class StartPermissionExpressionLoggingEntry : BaseLoggingEntry
    {
        [DataMember(Name = "ScopeId", IsRequired = true, Order = 0)] private readonly int _scopeId;
        [DataMember(Name = "Permission", IsRequired = true, Order = 1)] private readonly string _permission;

        public StartPermissionExpressionLoggingEntry(int id, TimeSpan stamp, int scopeId, string permission)
            : base(id, stamp)
        {
            // The permission string is the only argument checked. The guard is skipped when an
            // instance comes from deserialization, since that bypasses the constructor.
            Guard.ArgumentIsNotNull(permission, nameof(permission));

            _scopeId = scopeId;
            _permission = permission;
        }

        public int ScopeId
        {
            get { return _scopeId; }
        }

        public string Permission
        {
            get { return _permission; }
        }
    }
}
