/*
 * Enumerates Windows versions from Windows 95 to Windows 11, each tagged with a readable name,
 * plus Unknown. The JSON converter attribute passes Unknown to its converter as an argument.
 */
using BrariVan.Toolbar.Foundation.Json;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Foundation
{   
    [JsonConverter(typeof(TolerantStringEnumConverter<OSVersion>), OSVersion.Unknown)]
    public enum OSVersion
    {
        /// <summary>
        /// EnumMember values are what data contract serialization writes; for example, Windows81
        /// becomes "Windows 8.1".
        /// </summary>
        [EnumMember(Value = "Windows 95")]
        Windows95,
        [EnumMember(Value = "Windows 98")]
        Windows98,
        [EnumMember(Value = "Windows 98SE")]
        Windows98SE,
        [EnumMember(Value = "Windows Me")]
        WindowsME,
        [EnumMember(Value = "Windows NT 3.51")]
        WindowsNT351,
        [EnumMember(Value = "Windows NT 4.0")]
        WindowsNT40,
        [EnumMember(Value = "Windows 2000")]
        Windows2000,
        [EnumMember(Value = "Windows XP")]
        WindowsXP,
        [EnumMember(Value = "Windows Vista")]
        WindowsVista,
        [EnumMember(Value = "Windows 7")]
        Windows7,
        [EnumMember(Value = "Windows 8")]
        Windows80,
        [EnumMember(Value = "Windows 8.1")]
        Windows81,
        [EnumMember(Value = "Windows 10")]
        Windows10,
        [EnumMember(Value = "Windows 11")]
        Windows11,
        /// <summary>
        /// Unknown has no EnumMember attribute, so data contract serialization writes it under its
        /// own member name.
        /// </summary>
        Unknown
    }
}
