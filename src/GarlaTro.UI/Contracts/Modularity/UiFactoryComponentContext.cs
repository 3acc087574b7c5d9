/*
 * Mutable context passed into a factory call. The parameterless constructor leaves every member
 * unset, and BaseUiFactory uses it before optionally setting RegionKey. The second constructor
 * fills correlation id and region key together, while ComponentKey and SerializedInnerState stay
 * null unless assigned.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Contracts.Modularity
{
    public sealed class UiFactoryComponentContext : IUiFactoryComponentContext
    {
        private UiKey? _correlationId;
        private UiKey? _regionKey;
        private UiKey? _componentKey;
        /// <summary>
        /// Inner state in string form, null unless a caller assigns it.
        /// </summary>
        private string _serializedInnerState;

        public UiFactoryComponentContext()
        {
        }

        public UiFactoryComponentContext(UiKey correlationId, UiKey regionKey)
        {
            CorrelationId = correlationId;
            RegionKey = regionKey;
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

        public UiKey? ComponentKey
        {
            get { return _componentKey; }
            set { _componentKey = value; }
        }

        public string SerializedInnerState
        {
            get { return _serializedInnerState; }
            set { _serializedInnerState = value; }
        }
    }
}
