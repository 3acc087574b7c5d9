/*
 * Serializable description of one tab, stored in TabsAreaDto.Tabs and written under the same
 * camel-case names for both DataContract and Json.NET. It is a leaf of the docking visitor tree,
 * so Accept only calls Visit. Title passes through Truncate with a threshold of 1000 on every set,
 * and that includes copying and deserialization through the property.
 */
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;
using GarlaTro.Magneto.RemoteTabs.Contracts.Extensions;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Model
{
    [DataContract]
    public class TabDto : IDockingDtoElement
    {
        private const int TitleLengthThreshold = 1000;
        private string _title;

        [DataMember]
        [JsonProperty(PropertyName = "areaId")]
        public UiKey AreaId { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "base64Icon")]
        public string Base64Icon { get; set; }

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
        [JsonProperty(PropertyName = "isActive")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Separate from IsActive; WindowBuilder's tab normalization changes only IsActive.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "isSelected")]
        public bool IsSelected { get; set; }

        public void Accept(IDockingDtoElementVisitor dtoVisitor)
        {
            dtoVisitor.Visit(this);
        }

        /// <summary>
        /// Creates a new TabDto with every serialized property; AreaId is assigned rather than
        /// rebuilt, and Title goes through the truncating setter again.
        /// </summary>
        public TabDto MakeCopy()
        {
            return new TabDto
            {
                AreaId = AreaId,
                Title = Title,
                Base64Icon = Base64Icon,
                IsActive = IsActive,
                IsSelected = IsSelected,
                IsTitleOverriden = IsTitleOverriden,
            };
        }
    }
}
