/*
 * Serializable snapshot of three string lists (applications, modules and metadata providers),
 * taken at construction and exposed as read-only sequences.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace GarlaTro.Core.Logging.Entries
{
    [DataContract(Name = "MetadataSource", Namespace = "GarlaTro")]
    public sealed class MetadataSourceDescription
    {
        /// <summary>
        /// The three arrays are required members in orders 0, 1 and 2. This type does not derive
        /// from BaseLoggingEntry, so it has no Id or Stamp.
        /// </summary>
        [DataMember(Name = "Applications", Order = 0, IsRequired = true)]
        private readonly string[] _applications;
        
        [DataMember(Name = "Modules", Order = 1, IsRequired = true)]
        private readonly string[] _modules;
        
        [DataMember(Name = "MetadataProviders", Order = 2, IsRequired = true)]
        private readonly string[] _metadataProviders;

        public MetadataSourceDescription(IEnumerable<string> applications, IEnumerable<string> modules,
            IEnumerable<string> metadataProviders)
        {
            Guard.ArgumentIsNotNull(applications, "applications");
            Guard.ArgumentIsNotNull(modules, "modules");
            Guard.ArgumentIsNotNull(metadataProviders, "metadataProviders");

            // ToArray copies each sequence once. Later changes to the source collections are not
            // seen, and a deferred query runs here rather than at serialization.
            _applications = applications.ToArray();
            _modules = modules.ToArray();
            _metadataProviders = metadataProviders.ToArray();
        }

        public IEnumerable<string> Applications
        {
            get { return _applications; }
        }

        public IEnumerable<string> Modules
        {
            get { return _modules; }
        }

        public IEnumerable<string> MetadataProviders
        {
            get { return _metadataProviders; }
        }
    }
}
