/*
 * Marks the end of an observable permission evaluation and holds only the inherited Id and Stamp;
 * no result value is stored.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "CompleteObservablePermission", Namespace = "GarlaTro")]
    public sealed class CompleteObservablePermissionLoggingEntry : BaseLoggingEntry
    {
        public CompleteObservablePermissionLoggingEntry(int id, TimeSpan stamp)
            : base(id, stamp)
        {
        }
    }
}
