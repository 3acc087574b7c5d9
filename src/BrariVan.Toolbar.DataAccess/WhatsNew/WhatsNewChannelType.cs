/*
 * Publication channels written as strings by StringEnumConverter; EnumMember sets the wire text,
 * so MobileIphone reads MOBILE_IOS and MobileAndroid reads MOBILE_ANDROID.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.DataAccess.WhatsNew
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WhatsNewChannelType
    {
        [EnumMember(Value = "DESKTOP")] Desktop,
        [EnumMember(Value = "WEB")] Web,
        [EnumMember(Value = "MOBILE_IOS")] MobileIphone,
        [EnumMember(Value = "MOBILE_ANDROID")] MobileAndroid
    }
}
