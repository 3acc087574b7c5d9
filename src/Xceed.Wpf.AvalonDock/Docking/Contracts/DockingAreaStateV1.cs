/*
 * Immutable stored docking-area state made of a layout string and the component keys it
 * serializes. It is written through required, ordered data members and rebuilt through the JSON
 * constructor.
 */
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;

namespace Xceed.Wpf.AvalonDock.Docking.Contracts
{
    /// <summary>
    /// Serialized data is matched by this contract name and not by the class name.
    /// </summary>
    [DataContract(Name = "DefaultMagnetoTabbedContainerViewModelState")]
    public sealed class DockingAreaStateV1
    {
        [DataMember(Name = "windowDockingAreaLayout", IsRequired = true, Order = 0)]
        private readonly string _windowDockingAreaLayout;

        [DataMember(Name = "serializeComponentKeys", IsRequired = true, Order = 1)]
        private readonly UiKey[] _serializeComponentKeys;

        [JsonConstructor]
        public DockingAreaStateV1(string windowDockingAreaLayout, UiKey[] serializeComponentKeys)
        {
            _windowDockingAreaLayout = windowDockingAreaLayout;
            _serializeComponentKeys = serializeComponentKeys;
        }

        public string WindowDockingAreaLayout => _windowDockingAreaLayout;

        public UiKey[] SerializeComponentKeys => _serializeComponentKeys;
    }
}
