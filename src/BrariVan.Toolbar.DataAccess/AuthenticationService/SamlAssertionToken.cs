/*
 * Wraps a SAML assertion kept in a SecureString, together with the login id, validity window,
 * issuer and secondary logins that come with it. Equality and hashing depend only on the SAML
 * content: the hash is computed once in the constructor, and two tokens are equal when
 * SecureStringHelper finds their SAML strings equal, whatever their other fields hold.
 */
using System;
using System.Collections.Generic;
using System.Security;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Security;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    [UsedImplicitly]
    public sealed class SamlAssertionToken
    {
        private readonly int _hashCode;

        public SamlAssertionToken(SecureString saml, string loginId, DateTime validFrom, DateTime validUntil,
            DateTime? lastLoginTime, DateTime? passwordExpiryDate, SamlAuthenticationType authenticationType,
            string issuer, IReadOnlyList<string> secondaryLogins = null)
        {
            OriginalSamlXml = saml;
            LoginId = loginId;
            ValidFrom = validFrom;
            ValidUntil = validUntil;
            LastLoginTime = lastLoginTime;
            PasswordExpiryDate = passwordExpiryDate;
            AuthenticationType = authenticationType;
            Issuer = issuer;
            // Contains is ordinal and case-sensitive: an issuer containing websso yields WebSSO,
            // while a null issuer, or one spelled with capitals such as WebSSO, yields CIDP. The
            // property is nullable but is always set here.
            IssuerType = Issuer != null && Issuer.Contains("websso") ? IdentityProviderType.WebSSO : IdentityProviderType.CIDP;
            // A null list becomes an empty array, so SecondaryLogins is never null.
            SecondaryLogins = secondaryLogins ?? new string[0];

            _hashCode = SecureStringHelper.GetHashCode(saml);
        }

        public SecureString OriginalSamlXml { get; }

        /// <summary>
        /// Login ID of the user including its domain. E.g. AMER/randomtest 
        /// </summary>
        public string LoginId { get; }

        public DateTime ValidFrom { get; }

        public DateTime ValidUntil { get; }

        public DateTime? LastLoginTime { get; }

        public DateTime? PasswordExpiryDate { get; }

        public SamlAuthenticationType AuthenticationType { get; }

        public IReadOnlyList<string> SecondaryLogins { get; }

        public string Issuer { get; }

        public IdentityProviderType? IssuerType { get; }

        public bool Equals(SamlAssertionToken other)
        {
            return SecureStringHelper.Equals(OriginalSamlXml, other.OriginalSamlXml);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return GetType() == obj.GetType() && Equals((SamlAssertionToken)obj);
        }

        public override int GetHashCode()
        {
            return _hashCode;
        }
    }
}
