/*
 * Login outcomes with explicit numeric values 0 to 8, so reordering members leaves their numbers
 * unchanged.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic
{
    public enum LoginResult
    {
        Success = 0,
        SafeModeSuccess=1,
        PasswordExpired=2,
        InvalidPassword=3,
        AuthenticationFailure=4,
        ConnectivityFailure=5,
        AccountLocked=6,
        IncorrectAuthenticationType=7,
        MasAuthRequired=8
    }
}
