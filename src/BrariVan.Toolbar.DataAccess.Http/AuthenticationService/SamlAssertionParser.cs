/*
 * Turns a SAML assertion XML string into a SamlAssertionToken. The text is deserialized into
 * AssertionType, then the subject name, validity window, issuer, authentication context class and
 * selected attribute values are read from it. Date attributes are read as millisecond counts since
 * the Unix epoch, and the raw XML is stored in the token as a SecureString.
 */
namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using BrariVan.Toolbar.DataAccess.AuthenticationService;
    using BrariVan.Toolbar.Foundation.Security;

    internal class SamlAssertionParser : ISamlAssertionParser
    {
        /// <summary>
        /// Base for date attributes, which carry milliseconds since 1970-01-01 UTC.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public SamlAssertionToken Parse(string saml)
        {
            if (saml == null)
            {
                throw new ArgumentNullException("saml");
            }

            var xmlSerializer = new XmlSerializer(typeof(AssertionType));

            AssertionType assertion;
            using (var stringReader = new StringReader(saml))
            {
                assertion = (AssertionType)xmlSerializer.Deserialize(stringReader);
            }

            // Single throws unless the subject holds exactly one item, and Cast throws if that
            // item is not a NameIDType.
            var userMetadata = assertion.Subject.Items.Cast<NameIDType>().Single();
            var samlAuthenticationUserName = userMetadata.Value;
            var validAfterTime = assertion.Conditions.NotBefore;
            var expires = assertion.Conditions.NotOnOrAfter;
            var lastLoginTimeUtc = GetDateTimeAttributeValue(assertion, "ssolastlogintimestamp");
            var passwordExpiration = GetDateTimeAttributeValue(assertion, "passwordexpirationdate");
            // A value such as "a,b" becomes ["a","b"] without trimming spaces; a missing attribute
            // leaves the array null.
            var secondaryAccounts = GetAttributeValue(assertion, "ssoallsecondaryaccounts")?.Split(',');
            var authenticationType = GetAuthenticationType(assertion);
            var issuer = assertion.Issuer.Value;

            return new SamlAssertionToken(SecureStringHelper.ToSecureString(saml), samlAuthenticationUserName, validAfterTime, expires, lastLoginTimeUtc, passwordExpiration, authenticationType, issuer, secondaryAccounts);
        }

        private SamlAuthenticationType GetAuthenticationType(AssertionType assertion)
        {
            try
            {
                // First throws when there is no AuthnStatement; any failure in this block is
                // rethrown below with the original as inner exception.
                var authenticationStatement = assertion.Items.OfType<AuthnStatementType>().First();
                var sessionContext = authenticationStatement.AuthnContext;

                // If AuthnContextClassRef is absent from the element names, IndexOf returns -1 and
                // the indexer throws, which also lands in the catch.
                var index =
                    sessionContext.ItemsElementName.ToList().IndexOf(ItemsChoiceType5.AuthnContextClassRef);

                // A class reference other than the four listed maps to Unknown rather than
                // failing.
                switch (sessionContext.Items[index].ToString())
                {
                    case "urn:oasis:names:tc:SAML:2.0:ac:classes:Password":
                        return SamlAuthenticationType.Password;
                    case "urn:oasis:names:tc:SAML:2.0:ac:classes:Kerberos":
                        return SamlAuthenticationType.Kerberos;
                    case "urn:oasis:names:tc:SAML:2.0:ac:classes:TimeSyncToken":
                        return SamlAuthenticationType.TimeSyncToken;
                    case "urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient":
                        return SamlAuthenticationType.TlsClient;
                    default:
                        return SamlAuthenticationType.Unknown;
                }

            }
            catch (Exception e)
            {
                throw new Exception("Cannot identify authentication type in saml", e);
            }
        }

        private string GetAttributeValue(AssertionType assertion, string attributeName)
        {
            if (assertion.Items != null)
            {
                var statement = assertion.Items.OfType<AttributeStatementType>().FirstOrDefault();
                if (statement != null && statement.Items != null)
                {
                    // Only the first attribute statement is searched, and only the first value of
                    // the first attribute with a matching name is used; a non-string value yields
                    // null.
                    var attribute = statement.Items.OfType<AttributeType>().FirstOrDefault(x => x.Name == attributeName);
                    if (attribute != null && attribute.AttributeValue != null)
                    {
                        return attribute.AttributeValue.FirstOrDefault() as string;
                    }
                }
            }
            return null;
        }

        private DateTime? GetDateTimeAttributeValue(AssertionType assertion, string attributeName)
        {
            string value = GetAttributeValue(assertion, attributeName);
            long tempValue;
            // Missing or non-numeric text yields null rather than an error; for example "86400000"
            // gives 1970-01-02 00:00 UTC.
            if (value != null && long.TryParse(value, out tempValue))
            {
                return UnixEpoch.AddMilliseconds(tempValue);
            }
            return null;
        }
    }
}
