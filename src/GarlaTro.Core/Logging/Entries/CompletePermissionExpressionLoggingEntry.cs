/*
 * Log entry that closes a permission-expression evaluation and stores its boolean outcome in
 * Value.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "CompletePermissionExpression", Namespace = "GarlaTro")]
    public sealed class CompletePermissionExpressionLoggingEntry : BaseLoggingEntry
    {
        /// <summary>
        /// Required, so an entry read back without a Value element fails instead of defaulting to
        /// false.
        /// </summary>
        [DataMember(Name = "Value", Order = 0, IsRequired = true)]
        private readonly bool _value;

        public CompletePermissionExpressionLoggingEntry(int id, TimeSpan stamp, bool value)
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
