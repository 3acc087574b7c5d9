using System;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    [PublicAPI]
    public static class SamlAuthenticationTypeHelpers
    {
        /// <summary>
        /// Returns <c>true</c> if multiple authentication factors were used to authenticate
        /// </summary>
        /// <returns></returns>
        public static bool IsTwoFa(this SamlAuthenticationType authenticationType)
        {
            // Only TimeSyncToken counts as two-factor; any value not listed throws instead of
            // defaulting.
            switch (authenticationType)
            {
                case SamlAuthenticationType.Unknown:
                    return false;
                case SamlAuthenticationType.Kerberos:
                    return false;
                case SamlAuthenticationType.Password:
                    return false;
                case SamlAuthenticationType.TlsClient:
                    return false;
                case SamlAuthenticationType.TimeSyncToken:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException("authenticationType", authenticationType, null);
            }
        }

        /// <summary>
        /// Returns the number of factors that were applied when authenticating using this method.
        /// Returns 1 or 2.
        /// </summary>
        /// <returns></returns>
        public static int Factors(this SamlAuthenticationType authenticationType)
        {
            // Example: TimeSyncToken gives 2, Password gives 1; unknown values throw through
            // IsTwoFa.
            return authenticationType.IsTwoFa() ? 2 : 1;
        }
    }
}
