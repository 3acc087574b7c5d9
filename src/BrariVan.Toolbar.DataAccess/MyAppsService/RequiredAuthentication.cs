/*
 * Authentication levels, each mapped by EnumMember to the upper-case string that serializers
 * honoring EnumMember read and write.
 */
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public enum RequiredAuthentication
    {
        [EnumMember(Value = "ANY")] Any,
        [EnumMember(Value = "TWO_FA")] TwoFA,
        [EnumMember(Value = "PASSWORD")] Password
    }
}
