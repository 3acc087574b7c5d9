/*
 * Describes a flyout for automation: its type, its action text, two lists of action descriptors
 * and a content payload, each with an explicit camel-case JSON name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarlaTro.UI.Contracts.Flyout;
using Newtonsoft.Json;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation.Flyout
{
    [DataContract]
    public class FlyoutAutomationDescriptorDto
    {
        [DataMember]
        [JsonProperty(PropertyName = "type")]
        public FlyoutType Type { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "actionText")]
        public string ActionText { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "actions")]
        public IEnumerable<FlyoutActionAutomationDto> Actions { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "internalCommands")]
        public IEnumerable<FlyoutActionAutomationDto> InternalCommands { get; set; }

        /// <summary>
        /// Declared as the base type; a data contract serializer can carry a derived content object
        /// here only because the base lists that subtype as a known type.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "content")]
        public GenericFlyoutContent Content { get; set; }
    }
}
