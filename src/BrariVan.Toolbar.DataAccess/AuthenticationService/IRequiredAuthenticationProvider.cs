/*
 * Maps a RequiredAuthentication setting to the login types that satisfy it.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public interface IRequiredAuthenticationProvider
    {
        LoginType[] GetMatchingLoginTypes( RequiredAuthentication requiredAuthentication );

        /// <summary>
        /// Same input as GetMatchingLoginTypes, restricted to the visible login types.
        /// </summary>
        LoginType[] GetVisibleMatchingLoginTypes( RequiredAuthentication requiredAuthentication );

        bool Matches( RequiredAuthentication requiredAuthentication, LoginType loginType );

        /// <summary>
        /// Picks a starting login type from the last one used and the requirement, and may return
        /// null.
        /// </summary>
        LoginType? GetInitialLoginType( LoginType? lastLoginType, RequiredAuthentication requiredAuthentication, bool useSecondaryMsaLoginId );
    }
}
