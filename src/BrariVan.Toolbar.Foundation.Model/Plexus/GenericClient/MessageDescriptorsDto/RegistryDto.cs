/*
 * Shapes of the JSON registry that describes the available messages. Each MessageDto node can
 * carry nested nodes, fields, enum-style name-to-number values, service methods and oneof groups,
 * so one recursive type serves every level of the tree. The root sits under "messages".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorsDto
{
    /// <summary>
    /// Field entry keyed by field name in its parent's Fields dictionary; Id is the protobuf field
    /// number.
    /// </summary>
    public sealed class FieldDto
    {
        [JsonProperty("keyType")]
        public string KeyType { get; set; }
        
        [JsonProperty("type")]
        public string Type { get; set; }
        
        [JsonProperty("id")]
        public int Id { get; set; }
        
        [JsonProperty("rule")]
        public string Rule { get; set; }
    }

    public sealed class MessageDto
    {
        /// <summary>
        /// Child nodes keyed by name, giving the recursive tree.
        /// </summary>
        [JsonProperty("nested")]
        public Dictionary<string, MessageDto> Nested { get; set; }
        
        [JsonProperty("options")]
        public Dictionary<string, object> Options { get; set; }
        
        [JsonProperty("fields")]
        public Dictionary<string, FieldDto> Fields { get; set; }
        
        [JsonProperty("methods")]
        public Dictionary<string, ServiceMethodDto> Methods { get; set; }
        
        /// <summary>
        /// Name-to-number pairs, the same shape EnumProtoTypeInfo takes for its value table.
        /// </summary>
        [JsonProperty("values")]
        public Dictionary<string, int> Values { get; set; }
        
        [JsonProperty("oneofs")]
        public Dictionary<string, OneOfDto> OneOfs { get; set; }
    }

    public sealed class OneOfDto
    {
        /// <summary>
        /// Member field names of the group, read from the "oneof" key.
        /// </summary>
        [JsonProperty("oneof")]
        public List<string> Fields { get; set; }
    }

    public sealed class RegistryDto
    {
        [JsonProperty("messages")]
        public MessageDto MessageDto { get; set; }
    }

    /// <summary>
    /// Request and response types are given as type names, not nested definitions.
    /// </summary>
    public sealed class ServiceMethodDto
    {
        [JsonProperty("requestType")]
        public string RequestType { get; set; }
        
        [JsonProperty("responseType")]
        public string ResponseType { get; set; }
    }
}
