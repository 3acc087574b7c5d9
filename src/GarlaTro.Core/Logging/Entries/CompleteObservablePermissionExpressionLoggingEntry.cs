/*
 * Log entry that marks the end of an observable permission-expression evaluation. It carries only
 * the inherited Id and Stamp and adds no data.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "CompleteObservablePermissionExpression", Namespace = "GarlaTro")]
    public sealed class CompleteObservablePermissionExpressionLoggingEntry : BaseLoggingEntry
    {
        public CompleteObservablePermissionExpressionLoggingEntry(int id, TimeSpan stamp)
            : base(id, stamp)
        {
        }
    }
}
