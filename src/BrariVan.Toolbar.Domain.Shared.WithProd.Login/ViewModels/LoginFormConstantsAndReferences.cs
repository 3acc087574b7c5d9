/*
 * Supplies the login form's fixed texts and maps login types to display names and icon resource
 * names. Both switches cover the same six types: Password, SecurId, Smartcard, Digipass, NorteNo
 * and AzureMFA. Every other type throws ArgumentOutOfRangeException, so a type added to one
 * mapping needs adding to the other.
 */
using System;

using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Domain.Shared.WithProd.Login.ViewModels
{
    public static class LoginFormConstantsAndReferences
    {
        public static string UnauthorizedAccessWarningMessage => "Unauthorized access to this service is prohibited";

        public static string SelectYourLoginTypeText => "Select Your Login Type";

        public static string LoginTypeToPresentableString(LoginType loginType)
        {
            switch (loginType)
            {
                case LoginType.Password: return "Password";
                case LoginType.SecurId: return "RSA SecurID";
                case LoginType.Smartcard: return "Smartcard G&D";
                case LoginType.Digipass: return "Digipass";
                case LoginType.NorteNo: return "DB Secure Authenticator";
                case LoginType.AzureMFA: return "Microsoft Authenticator";
                // Types such as Kerberos, OIDC or LocalAnonymous end up here, so callers may pass
                // only the six listed types.
                default: throw new ArgumentOutOfRangeException(nameof(loginType), $"value={loginType}");
            }
        }

        public static string LoginTypeToImageResourceName(LoginType loginType)
        {
            switch (loginType)
            {
                case LoginType.Password: return "PasswordIcon";
                case LoginType.SecurId: return "SecurIdIcon";
                case LoginType.Smartcard: return "SmartcardIcon";
                case LoginType.Digipass: return "DigipassIcon";
                case LoginType.NorteNo: return "NorteNoIcon";
                case LoginType.AzureMFA: return "MicrosoftIcon";
                // The single-string constructor takes this text as the parameter name, whereas the
                // switch above passes the name and puts the value in the message.
                default: throw new ArgumentOutOfRangeException($"value={loginType}");
            }
        }
    }
}
