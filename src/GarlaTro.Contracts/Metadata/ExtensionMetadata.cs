using System;
using System.Runtime.Serialization;
#if !NET_PROJECT
using System.Runtime.Serialization.Formatters;
#endif
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Metadata
{
    /// <summary> Overlay of <see cref="IMetadataSource"/> for metadata extension. </summary>
    [Serializable]
    [DataContract(Name = "ExtensionMetadata")]
    public sealed class ExtensionMetadata : BaseMetadata
    {
        [DataMember(Name = "source", IsRequired = true)]
        private readonly Prerequisite<IMetadataSource> _metadataSourcePrerequisite;

        /// <summary> Initializes a new instance of the <see cref="ExtensionMetadata"/> class. </summary>
        /// <param name="metadataSourcePrerequisite">
        /// The metadata source prerequisite.
        /// </param>
        /// <exception cref="System.ArgumentException">Thrown when one or more required arguments are null.</exception>
        public ExtensionMetadata(Prerequisite<IMetadataSource> metadataSourcePrerequisite)
        {
            Guard.ArgumentIsNotNull(metadataSourcePrerequisite, nameof(metadataSourcePrerequisite));

            _metadataSourcePrerequisite = metadataSourcePrerequisite;
        }

        /// <summary>
        /// Gets the metadata source prerequisite.
        /// </summary>
        public Prerequisite<IMetadataSource> MetadataSourcePrerequisite
        {
            get
            {
                return _metadataSourcePrerequisite;
            }
        }

        /// <summary> Accepts the visitor. </summary>
        /// <param name="visitor">
        /// The metadata visitor.
        /// </param>
        /// <exception cref="System.ArgumentException">Thrown when one or more required arguments are null.</exception>
        public override void Accept(IMetadataVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            if (visitor.VisitEnter(this))
            {
                MetadataSourcePrerequisite.Accept(visitor);
                visitor.VisitLeave(this);
            }
        }
    }
}
