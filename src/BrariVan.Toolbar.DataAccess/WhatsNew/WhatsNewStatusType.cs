/*
 * Post statuses written as strings by StringEnumConverter using their EnumMember values; for
 * example, FailedToPublish appears as FAILED_TO_PUBLISH.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.DataAccess.WhatsNew
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WhatsNewStatusType
    {
        [EnumMember(Value = "DRAFT")] Draft,
        [EnumMember(Value = "POSTED")] Posted,
        [EnumMember(Value = "FAILED_TO_PUBLISH")] FailedToPublish,
        [EnumMember(Value = "DELETED")] Deleted,
        [EnumMember(Value = "SCHEDULED")] Scheduled,
    }
}
