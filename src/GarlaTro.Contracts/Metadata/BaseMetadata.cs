using System;
using System.Reactive.Subjects;
using System.Runtime.Serialization;
using System.ComponentModel;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Prerequisites;
#if !NET_PROJECT
using System.Runtime.Serialization.Formatters;
#endif

namespace GarlaTro.Contracts.Metadata
{
    /// <summary> Defines a base metadata. </summary>
    [Serializable]
    [DataContract]
    [ImmutableObject(true)]
    [KnownType(typeof(PrerequisiteMetadata))]
    [KnownType(typeof(PrerequisiteProviderMetadata))]
    [KnownType(typeof(BatchCompletedMetadata))]
    [KnownType(typeof(BatchStartedMetadata))]
    [KnownType(typeof(ExtensionMetadata))]
    public abstract class BaseMetadata
    {
        [DataMember(Name = "context")]
        private readonly CompositeMetadataContext _context;

        /// <summary> Initializes a new instance of the BaseMetadata class. </summary>
        protected BaseMetadata()
            : this(MetadataContextScope.Current)
        {
        }

        /// <summary> Initializes a new instance of the BaseMetadata class. </summary>
        /// <param name="context">The context.</param>
        protected BaseMetadata(CompositeMetadataContext context)
        {
            _context = context;
        }

        /// <summary> Gets the metadata context. </summary>
        public CompositeMetadataContext Context
        {
            get
            {
                return _context;
            }
        }

        /// <summary> When overridden in derived class accepts the visitor. </summary>
        /// <param name="visitor"> Metadata visitor. </param>
        public abstract void Accept(IMetadataVisitor visitor);
    }
}
