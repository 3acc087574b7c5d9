/*
 * Prerequisite kinds converted by TolerantStringEnumConverter; the JsonConverter attribute passes
 * Unknown to that converter's constructor as its argument.
 */
using System.Runtime.Serialization;
using BrariVan.Toolbar.Foundation.Json;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    [JsonConverter(typeof(TolerantStringEnumConverter<SystemRequirementPrerequisiteType>),SystemRequirementPrerequisiteType.Unknown)]
    public enum SystemRequirementPrerequisiteType
    {
        /// <summary>
        /// Lower camel case on the wire, unlike the member name.
        /// </summary>
        [EnumMember(Value = "blacklistedOSVersions")]
        BlacklistedOSVersions,

        Unknown
    }
}
