/*
 * Contract that maps a required authentication level to the login types that satisfy it, the
 * subset shown to users, and the login type to preselect.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public interface IRequiredAuthenticationProvider
    {
        LoginType[] GetMatchingLoginTypes(RequiredAuthentication requiredAuthentication);

        LoginType[] GetVisibleMatchingLoginTypes(RequiredAuthentication requiredAuthentication);

        bool Matches(RequiredAuthentication requiredAuthentication, LoginType loginType);

        /// <summary>
        /// Picks a starting login type from the last one used; a null result means nothing is
        /// preselected.
        /// </summary>
        LoginType? GetInitialLoginType(
            LoginType? lastLoginType,
            RequiredAuthentication requiredAuthentication,
            bool useSecondaryMsaLoginId);
    }
}
