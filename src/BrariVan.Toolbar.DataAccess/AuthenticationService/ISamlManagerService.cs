/*
 * Stores SAML strings and resolves one as a SecureString, given an optional session timeout.
 */
using System;
using System.Security;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public interface ISamlManagerService
    {
        bool AddSaml(string saml);

        SecureString ResolveSaml(TimeSpan? sessionTimeout);
    }
}
