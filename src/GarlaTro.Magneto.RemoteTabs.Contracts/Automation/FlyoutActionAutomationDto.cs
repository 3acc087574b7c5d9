/*
 * Data contract for one flyout action (identifier, text, primary flag); without JsonProperty, its
 * JSON names are the property names.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation
{
    [DataContract]
    public class FlyoutActionAutomationDto
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public bool IsPrimary { get; set; }
    }
}
