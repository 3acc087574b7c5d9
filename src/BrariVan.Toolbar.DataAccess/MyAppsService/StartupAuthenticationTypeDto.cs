/*
 * Startup authentication modes; ProvideWebSSOCookies serializes as PROVIDE_WEB_SSO_COOKIES
 * wherever EnumMember is honored.
 */
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public enum StartupAuthenticationTypeDto
    {
        [EnumMember(Value = "NONE")] None,
        [EnumMember(Value = "PROVIDE_WEB_SSO_COOKIES")] ProvideWebSSOCookies
    }
}
