/*
 * Builds LiteSession objects in three ways: from an existing ISession, from only an identity
 * provider and user name, or from full login data with SAML values held as SecureString.
 */
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using System;
using System.Security;

namespace BrariVan.Toolbar.Lite.Model.Session
{
    interface ILiteSessionFactory
    {
        LiteSession Create(ISession session);
        LiteSession Create(IdentityProviderType? identityProvider, string username);
        /// <summary>
        /// The optional flags default to false, except hasSecurityQuestions, which defaults to
        /// true.
        /// </summary>
        LiteSession Create(IdentityProviderType? identityProvider, SecureString saml,
            SecureString cidpSaml,
            string username,
            DateTimeOffset sessionExpiryDate,
            LoginType loginType,
            DateTimeOffset? lastLoginTime,
            bool isRbasUser = false,
            bool isDigipassMigration = false,
            bool hasSecurityQuestions = true,
            DateTimeOffset? passwordExpiryDate = null);
    }
}
