/*
 * Data contract that identifies a tab by key with its title; the only constructor takes both
 * values, though the public setters let them change afterwards.
 */
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Automation
{
    [DataContract]
    public class WindowTabDto
    {
        [DataMember]
        [JsonProperty(PropertyName = "tabId")]
        public UiKey TabId { get; set; }

        [DataMember]
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        public WindowTabDto(UiKey tabId, string title)
        {
            TabId = tabId;
            Title = title;
        }
    }
}
