/*
 * What to do when an SSO cookie expires, serialized as DO_NOTHING or RESTART_APP.
 */
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public enum ExpiredSsoCookieStrategyDto
    {
        [EnumMember( Value = "DO_NOTHING" )]
        DoNothing,

        [EnumMember( Value = "RESTART_APP" )]
        RestartApp
    }
}
