/*
 * Serializable leaf metadata holding one flag that is fixed at construction. AcceptCore hands the
 * instance to the visitor's matching Visit overload.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity.Metadata;

namespace GarlaTro.UI.Contracts.Modularity.Metadata
{
    [Serializable]
    [DataContract(Name = "showExplicit", Namespace = "autobahn")]
    public sealed class ExplicitShowRequestComponentMetadata : BaseLeafMetadata
    {
        /// <summary>
        /// IsRequired is true, so a payload without needsExplicitShowRequest fails to deserialize
        /// instead of defaulting to false.
        /// </summary>
        [DataMember(Name = "needsExplicitShowRequest", IsRequired = true, Order = 0)]
        private readonly bool _needsExplicitShowRequest;

        public ExplicitShowRequestComponentMetadata(bool needsExplicitShowRequest)
        {
            _needsExplicitShowRequest = needsExplicitShowRequest;
        }

        public bool NeedsExplicitShowRequest
        {
            get { return _needsExplicitShowRequest; }
        }

        protected override void AcceptCore(IUiMetadataVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
