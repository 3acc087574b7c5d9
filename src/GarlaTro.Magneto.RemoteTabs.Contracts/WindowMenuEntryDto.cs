/*
 * Data contract and JSON shape of a window menu entry: id, title, state, timestamps, pin and
 * unsaved flags, and app details.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using GarlaTro.UI.Contracts.Layout;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [DataContract]
    public class WindowMenuEntryDto : IWindowMenuEntryDto
    {
        [DataMember]
        [JsonProperty(PropertyName = "windowId")]
        public UiKey WindowId { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// StringEnumConverter writes the state as its member name rather than its number in JSON.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "state")]
        [JsonConverter(typeof(StringEnumConverter))]
        public MagnetoWindowState State { get; set; }

        /// <summary>
        /// The JSON names of the two timestamps differ in casing, and each must stay exactly as
        /// written to match the other side.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "unloadedOnEpochTimeStamp")]
        public long? UnloadedOnEpochTimestamp { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "openedOnEpochTimestamp")]
        public long? OpenedOnEpochTimestamp { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "hasUnsavedChanges")]
        public bool HasUnsavedChanges { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "isPinned")]
        public bool IsPinned { get; set; }

        /// <summary>
        /// This and the next two members have no JsonProperty, so JSON uses their C# names.
        /// </summary>
        [DataMember]
        public IAppInfo AppInfo { get; set; }

        [DataMember]
        public string[] AppTypes { get; set; }

        [DataMember]
        public bool IsTopmost { get; set; }
    }
}
