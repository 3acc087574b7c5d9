/*
 * Maps a required authentication level to the login types that satisfy it, both all matching types
 * and the subset shown to the user, and picks the login type to preselect. Three static sets group
 * types by factor count. The lookup tables are built once from those sets, with each array sorted
 * by the enum's numeric value.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    [ManualRegistration]
    public class RequiredAuthenticationProvider : IRequiredAuthenticationProvider
    {
        private static readonly HashSet<LoginType> NoFATypes = new HashSet<LoginType> { LoginType.Kerberos };
        private static readonly HashSet<LoginType> OneFATypes = new HashSet<LoginType> { LoginType.IntegratedWindowsAuthentication, LoginType.Password };
        private static readonly HashSet<LoginType> TwoFATypes = new HashSet<LoginType> { LoginType.SecurId, LoginType.NorteNo, LoginType.AzureMFA, LoginType.Digipass, LoginType.Smartcard, LoginType.OIDC };

        /// <summary>
        /// Any combines all three sets, while TwoFA and Password each use one set. The arrays are
        /// shared static instances returned directly to callers, so changing one changes later
        /// results.
        /// </summary>
        private static readonly IDictionary<RequiredAuthentication, LoginType[]> AuthenticationTypes = new Dictionary<RequiredAuthentication, LoginType[]>
        {
            {RequiredAuthentication.Any, NoFATypes.Concat(OneFATypes).Concat(TwoFATypes).OrderBy((LoginType type) => (int)type).ToArray()},
            {RequiredAuthentication.TwoFA, TwoFATypes.OrderBy((LoginType type) => (int)type).ToArray()},
            {RequiredAuthentication.Password, OneFATypes.OrderBy((LoginType type) => (int)type).ToArray()},
        };

        /// <summary>
        /// Kerberos, IntegratedWindowsAuthentication and OIDC match but are never listed for the user to pick.
        /// </summary>
        private static readonly IDictionary<RequiredAuthentication, LoginType[]> VisibleAuthenticationTypes = new Dictionary<RequiredAuthentication, LoginType[]>
        {
            {RequiredAuthentication.Any, new LoginType[] { LoginType.Password }.Concat(TwoFATypes.Where(lt => lt != LoginType.OIDC)).OrderBy((LoginType type) => (int)type).ToArray()},
            {RequiredAuthentication.TwoFA, TwoFATypes.Where(lt => lt != LoginType.OIDC).OrderBy((LoginType type) => (int)type).ToArray() },
        };

        /// <summary>
        /// Any, TwoFA and Password (the one-factor types) have entries; any other
        /// RequiredAuthentication throws KeyNotFoundException. Only Any and TwoFA have visible types.
        /// </summary>
        public LoginType[] GetMatchingLoginTypes(RequiredAuthentication requiredAuthentication)
        {
            return AuthenticationTypes[requiredAuthentication];
        }

        public LoginType[] GetVisibleMatchingLoginTypes(RequiredAuthentication requiredAuthentication)
        {
            return VisibleAuthenticationTypes[requiredAuthentication];
        }

        public bool Matches(RequiredAuthentication requiredAuthentication, LoginType loginType)
        {
            // Membership is a linear scan of the array, so Password accepts Password and
            // IntegratedWindowsAuthentication but not Kerberos.
            return AuthenticationTypes[requiredAuthentication].Contains(loginType);
        }

        public LoginType? GetInitialLoginType(LoginType? lastLoginType, RequiredAuthentication requiredAuthentication, bool useSecondaryMsaLoginId)
        {
            // Kerberos and IntegratedWindowsAuthentication are preselected as Password. The match check below still tests the
            // original last type, so Kerberos under TwoFA gives null.
            var defaultType = lastLoginType == LoginType.Kerberos || lastLoginType == LoginType.IntegratedWindowsAuthentication ? (LoginType?)LoginType.Password : lastLoginType;
            // Example: last type Kerberos with required Any becomes Password and passes, since
            // Kerberos is in Any. With required Password it becomes null, because Kerberos is not
            // a one-factor type. A null last type short-circuits here and stays null.
            if (defaultType.HasValue && !Matches(requiredAuthentication, lastLoginType.Value))
            {
                defaultType = null;
            }
            // Checked after the match test, so this flag returns AzureMFA even when the required
            // level would reject it or no last type exists.
            if (useSecondaryMsaLoginId)
            {
                return LoginType.AzureMFA;
            }
            return defaultType;
        }
    }
}
