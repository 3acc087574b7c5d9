/*
 * Defines the polymorphic payload a flyout descriptor carries: an empty base class and six
 * subtypes here, each adding one or two members with explicit JSON names. The base's KnownType
 * list, which also names AutomationWhatsNewContentDto, lets a data contract serializer write and
 * read a subtype through a member typed as the base, as the descriptor's Content is.
 */
using System.Runtime.Serialization;
using GarlaTro.Magneto.RemoteTabs.Contracts.Automation.UxAutomationModels;
using Newtonsoft.Json;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout
{
    /// <summary>
    /// A new subtype must be added to this list, or the data contract serializer rejects it when it
    /// appears under a base-typed member.
    /// </summary>
    [DataContract]
    [KnownType(typeof(WindowRenameContentDto))]
    [KnownType(typeof(WindowSaveAsContentDto))]
    [KnownType(typeof(UserChoiceContentDto))]
    [KnownType(typeof(ShareFlyoutWindowsContentDto))]
    [KnownType(typeof(ShareFlyoutLinkContentDto))]
    [KnownType(typeof(LayoutRenameContentDto))]
    [KnownType(typeof(AutomationWhatsNewContentDto))]
    public class GenericFlyoutContent
    {
    }

    [DataContract]
    public class LayoutRenameContentDto : GenericFlyoutContent
    {
        [DataMember]
        [JsonProperty(PropertyName = "layoutName")]
        public string LayoutName { get; set; }
    }

    [DataContract]
    public class ShareFlyoutLinkContentDto : GenericFlyoutContent
    {
        [DataMember]
        [JsonProperty(PropertyName = "sharableLink")]
        public string SharableLink { get; set; }
    }

    [DataContract]
    public class ShareFlyoutWindowsContentDto : GenericFlyoutContent
    {
        [DataMember]
        [JsonProperty(PropertyName = "isAllSelected")]
        public bool IsAllSelected { get; set; }

        /// <summary>
        /// Each entry pairs a window layout with its checked flag; IsAllSelected is a separate
        /// member and is not computed from these flags here.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "runningWindows")]
        public CheckableItem<WindowLayoutData>[] RunningWindows { get; set; }
    }

    [DataContract]
    public class UserChoiceContentDto : GenericFlyoutContent
    {
        [DataMember]
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
    }

    [DataContract]
    public class WindowRenameContentDto : GenericFlyoutContent
    {
        [DataMember]
        [JsonProperty(PropertyName = "windowTitle")]
        public string WindowTitle { get; set; }
    }

    [DataContract]
    public class WindowSaveAsContentDto : GenericFlyoutContent
    {
        [DataMember]
        [JsonProperty(PropertyName = "windowTitle")]
        public string WindowTitle { get; set; }
    }
}
