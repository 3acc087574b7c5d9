/*
 * Base node of the serialized docking layout tree. Each node carries an id and a proportional
 * size, is walked through Accept by an IDockingDtoElementVisitor, and is deep-copied through
 * MakeCopy. JSON reading goes through DockableDtoJsonConverter, which picks the concrete subclass.
 */
using System.Runtime.Serialization;
using System.Windows;
using Newtonsoft.Json;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Serialization;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Model
{
    [KnownType(typeof(DockingAreaDto))]
    [KnownType(typeof(TabsAreaDto))]
    [DataContract]
    [JsonConverter(typeof(DockableDtoJsonConverter))]
    public abstract class DockableDto
    {
        [DataMember]
        [JsonProperty(PropertyName = "dockableId")]
        public UiKey DockableId { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "proportionalSize")]
        public Size ProportionalSize { get; set; }

        public abstract void Accept(IDockingDtoElementVisitor dtoVisitor);

        /// <summary>
        /// Subclasses build a copy holding their own fields, and the shared base fields are filled
        /// in here afterwards.
        /// </summary>
        public DockableDto MakeCopy()
        {
            var copy = CreateInstanceForCopy();
            copy.DockableId = DockableId;
            copy.ProportionalSize = ProportionalSize;
            return copy;
        }

        protected abstract DockableDto CreateInstanceForCopy();
    }
}
