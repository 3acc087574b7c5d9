/*
 * Bitness values; because of StringEnumConverter and EnumMember, Json.NET writes X86 as "32" and
 * X64 as "64".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.SystemInformation
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OSBitness
    {
        [EnumMember(Value="32")]
        X86,
        [EnumMember(Value = "64")]
        X64
    }
}
