/*
 * An immutable, data-contract log record with one required element, the prerequisite name.
 */
using BrariVan.Common;
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    /// <summary>
    /// A logging entry for starting a provider proxy.
    /// </summary>
    [DataContract(Name = "StartProviderProxy", Namespace = "GarlaTro")]
    public sealed class StartProviderProxyLoggingEntry : BaseLoggingEntry
    {
        [DataMember(Name = "Prerequisite", IsRequired = true, Order = 0)] private readonly string _prerequisite;

        public StartProviderProxyLoggingEntry(int id, TimeSpan stamp, string prerequisite)
            : base(id, stamp)
        {
            // A null prerequisite is passed to the guard. Deserialization does not run this
            // constructor, so the guard covers only instances built in code.
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));


            _prerequisite = prerequisite;
        }

        public string Prerequisite
        {
            get { return _prerequisite; }
        }
    }
}
