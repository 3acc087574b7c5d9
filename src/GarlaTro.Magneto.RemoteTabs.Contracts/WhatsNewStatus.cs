/*
 * What's New statuses as JSON strings; only FailedToPublish uses its EnumMember value, and the
 * rest use their names.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WhatsNewStatus
    {
        Draft,
        Posted,
        [EnumMember(Value = "FAILED_TO_PUBLISH")]
        FailedToPublish, Deleted, Scheduled
    }
}
