/*
 * Immutable value that holds a SAML assertion's XML as a SecureString together with the login ID,
 * validity window and other fields read from it. Equality depends only on the SAML content,
 * compared through SecureStringHelper, and the other fields are ignored. The hash code is taken
 * once in the constructor from the same SecureString, so that string's content should not be
 * changed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Security;
using BrariVan.Toolbar.Foundation.Security;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    /// <summary>
    /// Definition of the SAML binary information.
    /// </summary>
    public sealed class SamlAssertionToken
    {
        /// <summary>
        /// Cached hash of the SAML content, set once in the constructor.
        /// </summary>
        private readonly int _hashCode;

        public SamlAssertionToken(SecureString saml, string loginId, DateTime validFrom, DateTime validUntil, DateTime? lastLoginTime, DateTime? passwordExpiryDate, SamlAuthenticationType authenticationType, IReadOnlyList<string> secondaryLogins = null)
        {
            OriginalSamlXml = saml;
            LoginId = loginId;
            ValidFrom = validFrom;
            ValidUntil = validUntil;
            LastLoginTime = lastLoginTime;
            PasswordExpiryDate = passwordExpiryDate;
            AuthenticationType = authenticationType;
            // A null list of secondary logins becomes an empty array, so SecondaryLogins is never
            // null.
            SecondaryLogins = secondaryLogins ?? Array.Empty<string>();

            _hashCode = SecureStringHelper.GetHashCode(saml);
        }

        /// <summary>
        ///     The original Saml XML assertion that as returned by MIS:ValidateAssertion
        /// </summary>
        /// <remarks>This is the value that should be passed on connection requests</remarks>
        public SecureString OriginalSamlXml { get; }

        /// <summary>
        ///     The passport ID used to log in
        /// </summary>
        public string LoginId { get; }

       public DateTime ValidFrom { get; }
       public DateTime ValidUntil { get; }
       public DateTime? LastLoginTime { get; }
       public DateTime? PasswordExpiryDate { get; }
       public SamlAuthenticationType AuthenticationType { get; }
       public IReadOnlyList<string> SecondaryLogins { get; } 

       /// <summary>
       /// Only the SAML XML is compared, so LoginId, the dates and AuthenticationType play no part.
       /// </summary>
       public bool Equals(SamlAssertionToken other)
        {
            if (ReferenceEquals(null, other)) return false;
            return SecureStringHelper.Equals(OriginalSamlXml, other.OriginalSamlXml);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match before the typed Equals runs.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((SamlAssertionToken)obj);
        }

        /// <summary>
        /// Returns the value cached at construction instead of hashing the SecureString again.
        /// </summary>
        public override int GetHashCode()
        {
            return _hashCode;
        }
    }
}
