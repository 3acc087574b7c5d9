/*
 * Scrollbar modes; EnumMember maps each to an upper-case string, such as HIDDEN, for serializers
 * that honor it.
 */
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public enum ScrollBarModeDto
    {
        [EnumMember(Value = "DEFAULT")] Default,
        [EnumMember(Value = "HIDDEN")] Hidden,
        [EnumMember(Value = "FORCED")] Forced
    }
}
