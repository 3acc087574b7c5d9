/*
 * Minimal session view with the SAML assertion as a plain string, plus its login type.
 */
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation
{
    public interface ISessionForSamlStreaming
    {
        string SamlAssertion { get; }
        LoginType LoginType { get; }
    }
}
