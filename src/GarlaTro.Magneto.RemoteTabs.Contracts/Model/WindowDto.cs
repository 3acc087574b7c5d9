/*
 * Serializable state of one window: its identity, geometry, window state, flags, open and unload
 * timestamps, pin, topmost flag and the root of its layout tree in PartsHolder. The KnownType
 * attributes let DataContract serialization handle the DockingAreaDto and TabsAreaDto subtypes
 * stored in the DockableDto-typed PartsHolder. Title is truncated with a threshold of 1000, as
 * TabDto.Title is. MakeCopy builds a new window, copying the layout through PartsHolder.MakeCopy
 * and the pin through PinnedDto.MakeCopy, while the id and the value fields are assigned directly.
 */
using System.Runtime.Serialization;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;
using GarlaTro.Magneto.RemoteTabs.Contracts.Extensions;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Model
{
    [DataContract]
    [KnownType(typeof(DockingAreaDto))]
    [KnownType(typeof(TabsAreaDto))]
    public class WindowDto
    {
        private const int TitleLengthThreshold = 1000;
        private string _title;

        [DataMember]
        [JsonProperty(PropertyName = "windowId")]
        public UiKey WindowId { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "size")]
        public Size Size { get; set; }

        /// <summary>
        /// Null when no position was set.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "location")]
        public Point? Location { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "isChanged")]
        public bool IsChanged { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "windowState")]
        public WindowState WindowState { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "isActive")]
        public bool IsActive { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "partsHolder")]
        public DockableDto PartsHolder { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "title")]
        public string Title
        {
            get
            {   
                return _title;
            }
            set
            {
                _title = value.Truncate(TitleLengthThreshold);
            }
        }

        [DataMember]
        [JsonProperty(PropertyName = "isTitleOverriden")]
        public bool IsTitleOverriden { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "isUnloaded")]
        public bool IsUnloaded { get; set; }

        /// <summary>
        /// The JSON names of the two timestamps follow different patterns, and changing either one
        /// changes the serialized format.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "unloadedOnTimestamp")]
        public long? UnloadedOnEpochTimestamp { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "openedOnEpochTimestamp")]
        public long? OpenedOnEpochTimestamp { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "pinned")]
        public PinnedDto Pinned { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "isTopmost")]
        public bool IsTopmost { get; set; }

        public WindowDto MakeCopy()
        {
            return new WindowDto
            {
                IsActive = IsActive,
                IsTitleOverriden = IsTitleOverriden,
                IsUnloaded = IsUnloaded,
                Location = Location,
                Size = Size,
                Title = Title,
                UnloadedOnEpochTimestamp = UnloadedOnEpochTimestamp,
                OpenedOnEpochTimestamp = OpenedOnEpochTimestamp,
                WindowId = WindowId,
                WindowState = WindowState,
                PartsHolder = PartsHolder.MakeCopy(),
                IsChanged = IsChanged,
                IsTopmost = IsTopmost,
                Pinned = Pinned?.MakeCopy()
            };
        }
    }
}
