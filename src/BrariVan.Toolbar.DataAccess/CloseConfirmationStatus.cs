/*
 * Close confirmation setting; EnumMember gives each member an uppercase wire name such as ENABLED.
 */
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.DataAccess
{
    public enum CloseConfirmationStatus
    {
        [EnumMember(Value = "DEFAULT")]
        Default,
        [EnumMember(Value = "ENABLED")]
        Enabled,
        [EnumMember(Value = "DISABLED")]
        Disabled
    }
}
