using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;
using GarlaTro.UI.Contracts.Layout;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Represents a menu entry of a layout
    /// </summary>
    [DataContract]
    public class LayoutMenuEntryDto : ILayoutMenuEntryDto
    {
        /// <summary>
        /// Layout id
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "id")]
        public UiKey Id { get; set; }

        /// <summary>
        /// Layout name
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
