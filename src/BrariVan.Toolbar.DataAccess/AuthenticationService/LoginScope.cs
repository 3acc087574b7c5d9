/*
 * Whether a login is the main login or a side login.
 */
namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public enum LoginScope
    {
        MainLogin,
        SideLogin
    }
}
