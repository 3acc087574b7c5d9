/*
 * Serializable root of a saved workspace: its id, version number, name and unloaded flag, plus the
 * windows it contains. Each window is a WindowDto that carries its own layout tree of docking
 * areas, tab strips and tabs.
 */
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Model
{
    [DataContract]
    public class WorkspaceDto
    {
        [DataMember]
        [JsonProperty(PropertyName = "workspaceId")]
        public UiKey WorkspaceId { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "version")]
        public int Version { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Each element is a complete window with its own layout tree.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "windows")]
        public WindowDto[] Windows { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "isUnloaded")]
        public bool IsUnloaded { get; set; }
    }
}
