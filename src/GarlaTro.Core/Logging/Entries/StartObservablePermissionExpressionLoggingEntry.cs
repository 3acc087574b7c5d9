/*
 * An immutable log record carrying a scope id and a permission string, serializable through
 * DataContractSerializer. The serializer writes the private readonly fields directly in Order
 * sequence, and IsRequired makes deserialization fail when either element is missing.
 */
using BrariVan.Common;
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    /// <summary>
    /// A logging entry for starting observable expressing a permission using an expression.
    /// </summary>
    [DataContract(Name = "StartObservablePermissionExpression", Namespace = "GarlaTro")]
    public sealed class StartObservablePermissionExpressionLoggingEntry : BaseLoggingEntry
    {
        [DataMember(Name = "ScopeId", IsRequired = true, Order = 0)] private readonly int _scopeId;
        [DataMember(Name = "Permission", IsRequired = true, Order = 1)] private readonly string _permission;

        public StartObservablePermissionExpressionLoggingEntry(int id, TimeSpan stamp, int scopeId, string permission)
            : base(id, stamp)
        {
            // Only the string goes to the null guard; scopeId takes any int. Deserialization does
            // not run this constructor, so the guard covers only entries built in code.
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
