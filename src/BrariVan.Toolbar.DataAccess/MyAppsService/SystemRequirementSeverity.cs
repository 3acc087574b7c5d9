/*
 * Severities written as strings by StringEnumConverter; their EnumMember values match the member
 * names, so on the wire they read Shutdown and Warn.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SystemRequirementSeverity
    {
        [EnumMember(Value = "Shutdown")] Shutdown,
        [EnumMember(Value = "Warn")] Warn
    }
}
