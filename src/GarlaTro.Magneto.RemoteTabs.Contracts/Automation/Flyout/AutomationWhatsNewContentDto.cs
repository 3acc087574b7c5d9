/*
 * Flyout content subtype that holds only a window title, named windowTitle in JSON and listed as a
 * known type of its base.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout
{
    [DataContract]
    public class AutomationWhatsNewContentDto : GenericFlyoutContent
    {
        [DataMember]
        [JsonProperty(PropertyName = "windowTitle")]
        public string WindowTitle { get; set; }
    }
}
