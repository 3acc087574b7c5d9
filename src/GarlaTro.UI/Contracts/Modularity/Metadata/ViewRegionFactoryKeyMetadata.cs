/*
 * Serializable leaf metadata carrying the key of a view region factory. The key is fixed at
 * construction, and the instance is passed to the visitor's matching Visit overload.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;

namespace GarlaTro.UI.Contracts.Modularity.Metadata
{
    [Serializable]
    [DataContract(Name = "viewRegionFactory", Namespace = "autobahn")]
    public class ViewRegionFactoryKeyMetadata : BaseLeafMetadata
    {
        /// <summary>
        /// With no Name given, the data member takes the field name, so renaming the field changes
        /// the serialized form.
        /// </summary>
        [DataMember]
        private readonly UiKey _viewRegionFactoryKey;

        public ViewRegionFactoryKeyMetadata(UiKey viewRegionFactoryKey)
        {
            _viewRegionFactoryKey = viewRegionFactoryKey;
        }

        public UiKey ViewRegionFactoryKey
        {
            get { return _viewRegionFactoryKey; }
        }

        protected override void AcceptCore(IUiMetadataVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
