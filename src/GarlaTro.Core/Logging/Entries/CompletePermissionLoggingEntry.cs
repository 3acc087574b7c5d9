/*
 * Log entry that closes a single permission evaluation with its boolean result, serialized as
 * CompletePermission.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "CompletePermission", Namespace = "GarlaTro")]
    public sealed class CompletePermissionLoggingEntry : BaseLoggingEntry
    {
        /// <summary>
        /// Uses the same element name, Value, as the expression entry; the contract name tells the
        /// two apart.
        /// </summary>
        [DataMember(Name = "Value", Order = 0, IsRequired = true)]
        private readonly bool _value;

        public CompletePermissionLoggingEntry(int id, TimeSpan stamp, bool value)
            : base(id, stamp)
        {
            _value = value;
        }

        public bool Value
        {
            get { return _value; }
        }
    }
}
