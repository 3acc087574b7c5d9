/*
 * What's New channels. StringEnumConverter writes each member by name, except the two mobile
 * members, which use their EnumMember values.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WhatsNewChannel
    {
        Desktop,
        Web,
        [EnumMember(Value = "MOBILE_IOS")]
        MobileIphone,
        [EnumMember(Value = "MOBILE_ANDROID")]
        MobileAndroid
    }
}
