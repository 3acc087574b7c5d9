/*
 * Log entry that records a failure during value evaluation as error text, serialized as
 * ErrorValue.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "ErrorValue", Namespace = "GarlaTro")]
    public sealed class ErrorValueLoggingEntry : BaseLoggingEntry
    {
        [DataMember(Name = "Error", Order = 0, IsRequired = true)]
        private readonly string _error;

        public ErrorValueLoggingEntry(int id, TimeSpan stamp, string error) : base(id, stamp)
        {
            // A null error is refused here. The serializer bypasses the constructor, so entries
            // that are read back rely on IsRequired instead.
            Guard.ArgumentIsNotNull(error, "error");

            _error = error;
        }

        public string Error
        {
            get { return _error; }
        }
    }
}
