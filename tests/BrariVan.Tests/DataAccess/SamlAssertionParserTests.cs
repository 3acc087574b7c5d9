/*
 * SamlAssertionParser reads a SAML 2.0 assertion string into a token, and the tests check each
 * field of that token. Assertion wraps a subject, an issuer, validity conditions, an optional
 * authentication statement and the given attributes. Attribute makes one string-typed attribute to
 * put inside it.
 */
using System;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using Xunit;

namespace BrariVan.Tests.DataAccess
{
    // The SAML assertion the sign-in hands on is read into the session's login id, validity,
    // last login, password expiry, authentication type and secondary accounts.
    public class SamlAssertionParserTests
    {
        /// <summary>
        /// With contextClass null the AuthnStatement is left out entirely, which lets a test check
        /// that the parser rejects such an assertion.
        /// </summary>
        private static string Assertion(string contextClass, string attributes) =>
            "<saml:Assertion xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" Version=\"2.0\" ID=\"a1\" IssueInstant=\"2026-01-05T10:00:00Z\">" +
            "<saml:Issuer>https://sso.test</saml:Issuer>" +
            "<saml:Subject><saml:NameID>ann</saml:NameID></saml:Subject>" +
            "<saml:Conditions NotBefore=\"2026-01-05T10:00:00Z\" NotOnOrAfter=\"2026-01-05T18:00:00Z\" />" +
            (contextClass == null ? "" :
            "<saml:AuthnStatement AuthnInstant=\"2026-01-05T10:00:00Z\"><saml:AuthnContext><saml:AuthnContextClassRef>" + contextClass + "</saml:AuthnContextClassRef></saml:AuthnContext></saml:AuthnStatement>") +
            "<saml:AttributeStatement>" + attributes + "</saml:AttributeStatement>" +
            "</saml:Assertion>";

        private static string Attribute(string name, string value) =>
            "<saml:Attribute Name=\"" + name + "\"><saml:AttributeValue xsi:type=\"xs:string\">" + value + "</saml:AttributeValue></saml:Attribute>";

        [Fact]
        public void An_assertion_gives_the_login_its_validity_last_login_and_secondary_accounts()
        {
            var token = new SamlAssertionParser().Parse(Assertion("urn:oasis:names:tc:SAML:2.0:ac:classes:TimeSyncToken",
                Attribute("ssolastlogintimestamp", "1000") + Attribute("passwordexpirationdate", "soon") + Attribute("ssoallsecondaryaccounts", "bob,carl")));

            // LoginId comes from NameID, and ValidUntil comes from the conditions' NotOnOrAfter
            // time.
            Assert.Equal("ann", token.LoginId);
            Assert.Equal("https://sso.test", token.Issuer);
            Assert.Equal(new DateTime(2026, 1, 5, 18, 0, 0, DateTimeKind.Utc), token.ValidUntil.ToUniversalTime());
            // The last-login value 1000 is read as milliseconds since the Unix epoch, which gives
            // one second past it.
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc), token.LastLoginTime);
            // An expiry value that does not parse as a date gives null rather than an error.
            Assert.Null(token.PasswordExpiryDate);
            Assert.Equal(SamlAuthenticationType.TimeSyncToken, token.AuthenticationType);
            // The secondary accounts attribute is split on commas into bob and carl.
            Assert.Equal(new[] { "bob", "carl" }, token.SecondaryLogins);
        }

        [Fact]
        public void An_unknown_context_class_reads_as_Unknown_and_a_missing_authentication_statement_fails()
        {
            var parser = new SamlAssertionParser();

            // A context class that is not recognised maps to Unknown instead of failing.
            Assert.Equal(SamlAuthenticationType.Unknown, parser.Parse(Assertion("urn:example:other", "")).AuthenticationType);
            Assert.Equal(SamlAuthenticationType.Password, parser.Parse(Assertion("urn:oasis:names:tc:SAML:2.0:ac:classes:Password", "")).AuthenticationType);
            // Without the secondary accounts attribute the list is empty, not null.
            Assert.Empty(parser.Parse(Assertion("urn:oasis:names:tc:SAML:2.0:ac:classes:Password", "")).SecondaryLogins);
            // A missing authentication statement throws a plain Exception with this message.
            Assert.Equal("Cannot identify authentication type in saml", Assert.Throws<Exception>(() => parser.Parse(Assertion(null, ""))).Message);
        }
    }
}
