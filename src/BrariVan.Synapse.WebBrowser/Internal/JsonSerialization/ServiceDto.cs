/*
 * JSON shape describing one callable service: application, action, input and output message
 * references, timeout and streaming flag, built by DtoConverter from SynapseJsServiceMetadata.
 */
using BrariVan.Synapse.Model.References;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    /// <summary>
    /// Unlike DiscoveryResultDto, it carries no instance, broker or machine name, and every key is
    /// written even when its value is null.
    /// </summary>
    internal sealed class ServiceDto
    {
        [JsonProperty("application")]
        public ApplicationReferenceDto ApplicationReference { get; set; }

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
