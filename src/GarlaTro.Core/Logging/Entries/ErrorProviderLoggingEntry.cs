/*
 * Log entry that records a provider failure as error text, serialized as ErrorProvider.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "ErrorProvider", Namespace = "GarlaTro")]
    public sealed class ErrorProviderLoggingEntry : BaseLoggingEntry
    {
        [DataMember(Name = "Error", Order = 0, IsRequired = true)]
        private readonly string _error;

        public ErrorProviderLoggingEntry(int id, TimeSpan stamp, string error) : base(id, stamp)
        {
            // Rejects a null error, so every entry built through this constructor has a non-null
            // Error. Deserialized entries skip this check.
            Guard.ArgumentIsNotNull(error, "error");

            _error = error;
        }

        public string Error
        {
            get { return _error; }
        }
    }
}
