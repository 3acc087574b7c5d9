/*
 * Bundles a factory's component metadata with an order source and the parameter type found in that
 * metadata. The type is found by running a ParameterMetadataReader over the metadata once, when
 * the descriptor is constructed. Only the metadata is null-checked, and the descriptor exposes the
 * three values read-only.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Contracts.Modularity.MetadataReaders;
using System;
using GarlaTro.Core.Metadata;

namespace GarlaTro.UI.Modularity
{
    // ReSharper disable once InconsistentNaming
    internal sealed class UiFactoryDescriptor
    {
        private readonly ComponentMetadata _metadata;
        private readonly MetadataOrderSource _position;
        private readonly Type _parameterType;

        public UiFactoryDescriptor(ComponentMetadata metadata, MetadataOrderSource position)
        {
            Guard.ArgumentIsNotNull(metadata, nameof(metadata));
            var parameterReader = new ParameterMetadataReader();
            metadata.Accept(parameterReader);

            _metadata = metadata;
            _position = position;
            // Read once here. The property returns this stored value and does not visit the
            // metadata again.
            _parameterType = parameterReader.ParameterType;
        }

        public ComponentMetadata Metadata
        {
            get { return _metadata; }
        }

        public MetadataOrderSource Position
        {
            get { return _position; }
        }

        public Type ParameterType
        {
            get { return _parameterType; }
        }
    }
}
