/*
 * JSON shape of one discovery result, built by DtoConverter.ToDto from a SynapseJsDiscoveryResult.
 * It names the hosting application and its instance, an optional broker and machine name, the
 * action with its input and output message references, and the action's timeout and streaming
 * flag.
 */
using BrariVan.Synapse.Model.References;
using Newtonsoft.Json;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    internal sealed class DiscoveryResultDto
    {
        [JsonProperty("application")]
        public ApplicationReferenceDto ApplicationReference { get; set; }

        /// <summary>
        /// Populate makes a missing instance key read as 0 on deserialization, and 0 is still
        /// written on output.
        /// </summary>
        [JsonProperty("instance",
            DefaultValueHandling = DefaultValueHandling.Populate)]
        public int Instance { get; set; }

        /// <summary>
        /// Ignore drops the key from output when the broker is null, which DtoConverter produces
        /// for a host with no broker.
        /// </summary>
        [JsonProperty("broker",
            DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Broker { get; set; }

        [JsonProperty("machineName",
            DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string MachineName { get; set; }

        [JsonProperty("action")]
        public ActionReferenceDto ActionReference { get; set; }

        [JsonProperty("input")]
        public MessageReferenceDto InputMessageReference { get; set; }

        [JsonProperty("output")]
        public MessageReferenceDto OutputMessageReference { get; set; }

        [JsonProperty("timeout")]
        public int Timeout { get; set; }

        [JsonProperty("stream")]
        public bool IsStreaming { get; set; }

        public override string ToString()
        {
            return string.Format("{{ApplicationReference: {0}, ActionReference: {1}, InputMessageReference: {2}, OutputMessageReference: {3}, Timeout: {4}, IsStreaming: {5}}}",
                ApplicationReference,
                ActionReference,
                InputMessageReference,
                OutputMessageReference,
                Timeout,
                IsStreaming);
        }
    }
}
