/*
 * An immutable, data-contract log record naming a provider, its prerequisite names and a metadata
 * source description. All three elements are required and are serialized from the private readonly
 * fields.
 */
using BrariVan.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace GarlaTro.Core.Logging.Entries
{
    /// <summary>
    /// A logging entry for starting a provider.
    /// </summary>
    [DataContract(Name = "StartProvider", Namespace = "GarlaTro")]
    public sealed class StartProviderLoggingEntry : BaseLoggingEntry
    {
        [DataMember(Name = "Name", IsRequired = true, Order = 0)] private readonly string _name;
        [DataMember(Name = "Prerequisites", IsRequired = true, Order = 1)] private readonly string[] _prerequisites;
        /// <summary>
        /// The payload element is named Source, not MetadataSource, so readers of the serialized
        /// form must use that name.
        /// </summary>
        [DataMember(Name = "Source", IsRequired = true, Order = 2)] private readonly MetadataSourceDescription _metadataSource;

        public StartProviderLoggingEntry(int id, TimeSpan stamp, string name, IEnumerable<string> prerequisites, MetadataSourceDescription metadataSource)
            : base(id, stamp)
        {
            Guard.ArgumentIsNotNull(name, nameof(name));
            Guard.ArgumentIsNotNull(prerequisites, nameof(prerequisites));
            Guard.ArgumentIsNotNull(metadataSource, nameof(metadataSource));

            _name = name;
            _metadataSource = metadataSource;
            // ToArray takes a copy of the sequence once. A lazy source is therefore run only here,
            // later changes to the source do not reach the entry, and the stored array is what
            // gets serialized.
            _prerequisites = prerequisites.ToArray();
        }

        public string Name
        {
            get { return _name; }
        }

        public IEnumerable<string> Prerequisites
        {
            get { return _prerequisites; }
        }

        public MetadataSourceDescription MetadataSource
        {
            get { return _metadataSource; }
        }
    }
}
