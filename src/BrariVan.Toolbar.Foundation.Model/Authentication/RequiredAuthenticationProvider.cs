/*
 * Holds fixed tables that map each supported required-authentication level to its accepted and its
 * visible login types. The tables are built once from three strength groups and sorted by enum
 * numeric value. The lookup methods index these tables directly, and GetInitialLoginType combines
 * Matches with a remapping of the last login type. All state is static and read-only, so every
 * instance behaves the same.
 */
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    [ManualRegistration]
    public class RequiredAuthenticationProvider : IRequiredAuthenticationProvider
    {
        private static readonly HashSet<LoginType> NoFATypes = new HashSet<LoginType>
        {
            LoginType.CloudTrust
        };

        private static readonly HashSet<LoginType> OneFATypes = new HashSet<LoginType>
        {
            LoginType.TpcWindows,
            LoginType.TpcWeb
        };

        private static readonly HashSet<LoginType> TwoFATypes = new HashSet<LoginType>
        {
            LoginType.OTAC, LoginType.Mfa, LoginType.FATpc, LoginType.Mfaotp, LoginType.Mfaofa, LoginType.Decentralized
        };

        /// <summary>
        /// MultiFactor accepts all nine types from the three groups; MultiFactorPanned accepts only
        /// the six in TwoFATypes. No other key exists, so the indexers below throw
        /// KeyNotFoundException for any other level.
        /// </summary>
        private static readonly IDictionary<RequiredAuthentication, LoginType[]> AuthenticationTypes
            = new Dictionary<RequiredAuthentication, LoginType[]>
            {
                [RequiredAuthentication.MultiFactor] = NoFATypes
                    .Concat(OneFATypes)
                    .Concat(TwoFATypes)
                    .OrderBy(type => (int)type)
                    .ToArray(),
                [RequiredAuthentication.MultiFactorPanned] = TwoFATypes
                    .OrderBy(type => (int)type)
                    .ToArray()
            };

        /// <summary>
        /// The visible lists drop Decentralized, CloudTrust and TpcWindows. MultiFactor shows
        /// TpcWeb plus five two-factor types, and MultiFactorPanned shows those same five.
        /// </summary>
        private static readonly IDictionary<RequiredAuthentication, LoginType[]> VisibleAuthenticationTypes
            = new Dictionary<RequiredAuthentication, LoginType[]>
            {
                [RequiredAuthentication.MultiFactor] = new[] { LoginType.TpcWeb }
                    .Concat(TwoFATypes.Where(lt => lt != LoginType.Decentralized))
                    .OrderBy(type => (int)type)
                    .ToArray(),
                [RequiredAuthentication.MultiFactorPanned] = TwoFATypes
                    .Where(lt => lt != LoginType.Decentralized)
                    .OrderBy(type => (int)type)
                    .ToArray()
            };
        
        public RequiredAuthenticationProvider()
        {
        }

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
            // Linear search over at most nine entries.
            return AuthenticationTypes[requiredAuthentication].Contains(loginType);
        }

        public LoginType? GetInitialLoginType(
            LoginType? lastLoginType,
            RequiredAuthentication requiredAuthentication,
            bool useSecondaryMsaLoginId)
        {
            // CloudTrust and TpcWindows become TpcWeb, but the match test below uses the unmapped
            // last type. So with MultiFactorPanned a last type of TpcWindows yields null, while
            // with MultiFactor it yields TpcWeb. A null last type skips the test and stays null.
            var defaultLoginType = lastLoginType == LoginType.CloudTrust || lastLoginType == LoginType.TpcWindows
                ? LoginType.TpcWeb
                : lastLoginType;

            if (defaultLoginType.HasValue &&
                !Matches(requiredAuthentication, lastLoginType.Value))
            {
                defaultLoginType = null;
            }

            // This flag overrides everything above, returning FATpc even when no last type was
            // given.
            if (useSecondaryMsaLoginId)
            {
                return LoginType.FATpc;
            }

            return defaultLoginType;
        }
    }
}
