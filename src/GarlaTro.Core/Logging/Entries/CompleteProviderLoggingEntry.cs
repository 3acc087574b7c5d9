/*
 * Log entry that closes a provider evaluation and stores the provider instance as a string.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "CompleteProvider", Namespace = "GarlaTro")]
    public sealed class CompleteProviderLoggingEntry : BaseLoggingEntry
    {
        /// <summary>
        /// Unlike the error entries, the constructor makes no null check, so Instance may be null.
        /// </summary>
        [DataMember(Name = "Instance", Order = 0, IsRequired = true)]
        private readonly string _instance;

        public CompleteProviderLoggingEntry(int id, TimeSpan stamp, string instance) : base(id, stamp)
        {
            _instance = instance;
        }

        public string Instance
        {
            get { return _instance; }
        }
    }
}
