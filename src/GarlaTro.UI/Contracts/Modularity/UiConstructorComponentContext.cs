/*
 * Context used when a component is constructed from metadata. The metadata and its position are
 * fixed by the constructor. Correlation id, region, component key, layout and inner state are
 * mutable and start unset, to be filled by whoever prepares the construction. The nullable keys
 * let "not set" differ from any real key.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Core.Metadata;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.UI.Contracts.Modularity
{
    public sealed class UiConstructorComponentContext : IUiConstructorComponentContext
    {
        private readonly ComponentMetadata _metadata;
        private readonly MetadataOrder _position;
        private UiKey? _correlationId;
        private UiKey? _regionKey;
        private UiComponentLayout _layout;
        private UiKey? _componentKey;
        /// <summary>
        /// Inner state held as StateData rather than the string form carried by
        /// UiFactoryComponentContext; default until assigned.
        /// </summary>
        private StateData _stateData;

        public UiConstructorComponentContext(ComponentMetadata metadata, MetadataOrder position)
        {
            // Only metadata is checked; position is stored as given.
            Guard.ArgumentIsNotNull(metadata, nameof(metadata));

            _metadata = metadata;
            _position = position;
        }

        public ComponentMetadata Metadata
        {
            get { return _metadata; }
        }

        public MetadataOrder Position
        {
            get { return _position; }
        }

        public UiKey? CorrelationId
        {
            get { return _correlationId;  }
            set { _correlationId = value; }
        }

        public UiKey? RegionKey
        {
            get { return _regionKey; }
            set { _regionKey = value; }
        }

        public UiComponentLayout Layout
        {
            get { return _layout; }
            set { _layout = value; }
        }

        public StateData InnerState
        {
            get { return _stateData; }
            set { _stateData = value; }
        }

        public UiKey? ComponentKey
        {
            get { return _componentKey; }
            set { _componentKey = value; }
        }
    }
}
