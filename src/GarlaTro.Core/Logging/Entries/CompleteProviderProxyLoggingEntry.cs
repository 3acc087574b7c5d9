/*
 * Marks the end of a provider-proxy evaluation and holds only the inherited Id and Stamp.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "CompleteProviderProxy", Namespace = "GarlaTro")]
    public sealed class CompleteProviderProxyLoggingEntry : BaseLoggingEntry
    {
        public CompleteProviderProxyLoggingEntry(int id, TimeSpan stamp) : base(id, stamp)
        {
        }
    }
}
