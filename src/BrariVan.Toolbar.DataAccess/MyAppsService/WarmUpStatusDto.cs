/*
 * Warm-up support flag; note that None maps to DO_NOT_SUPPORT and Enabled maps to SUPPORT.
 */
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public enum WarmUpStatusDto
    {
        [EnumMember(Value = "DO_NOT_SUPPORT")] None,
        [EnumMember(Value = "SUPPORT")] Enabled,
    }
}
