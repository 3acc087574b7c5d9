/*
 * Serializable pair of window title strings, stored under "running" and "saved", with no logic of
 * its own.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Model
{
    [DataContract]
    public class WindowTitles
    { 
        [DataMember]
        [JsonProperty(PropertyName = "running")]
        public string Running { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "saved")]
        public string Saved { get; set; }
    }
}
