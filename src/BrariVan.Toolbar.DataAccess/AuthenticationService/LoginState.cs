/*
 * Whether a login uses the prime path or its fallback.
 */
namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public enum LoginState
    {
        Prime,
        Fallback
    }
}
