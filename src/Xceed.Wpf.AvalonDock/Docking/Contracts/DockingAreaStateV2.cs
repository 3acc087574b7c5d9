/*
 * Stored docking-area state made of a DockableDto tree of screen parts and the keys of the
 * serialized components. The KnownType attributes let DockingAreaDto and TabsAreaDto values stand
 * where a DockableDto is declared.
 */
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace Xceed.Wpf.AvalonDock.Docking.Contracts
{    
    // Used exactly for the same purpose as DockingAreaStateV1, but we may need additional information in future
    [KnownType(typeof(DockingAreaDto))]
    [KnownType(typeof(TabsAreaDto))]
    public sealed class DockingAreaStateV2
    {
        /// <summary>
        /// Not required, unlike the keys, so data that lacks it still loads and the field stays
        /// null.
        /// </summary>
        [DataMember(Name = "screenPartsHolder", IsRequired = false, Order = 0)]
        private DockableDto _screenPartsHolder;

        [DataMember(Name = "serializeComponentKeys", IsRequired = true, Order = 1)]
        private UiKey[] _serializeComponentKeys;

        [JsonConstructor]
        public DockingAreaStateV2(DockableDto screenPartsHolder, UiKey[] serializeComponentKeys)
        {
            _screenPartsHolder = screenPartsHolder;
            _serializeComponentKeys = serializeComponentKeys;
        }

        public DockableDto ScreenPartsHolder => _screenPartsHolder;

        public UiKey[] SerializeComponentKeys => _serializeComponentKeys;
    }
}
