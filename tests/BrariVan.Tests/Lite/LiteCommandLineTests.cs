/*
 * Tests how LiteCommandLineParametersParser turns Lite's key=value arguments into
 * ILiteCommandLineArguments. It covers user credentials, proxy settings, app keys, package
 * arguments, the encoded SAML values and login options. Keys match regardless of case; repeated or
 * comma-separated values are trimmed and deduplicated. Missing, NULL or conflicting values give
 * null. A final test checks that LiteCommandLineArgumentsProvider parses only once startup
 * parameters are present, and then returns the same object each time.
 */
using System;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Model.Lite;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Lite.Model.Configuration;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;
using Xunit;

namespace BrariVan.Tests.Lite
{
    public class LiteCommandLineTests
    {
        /// <summary>
        /// Each call uses a new parser, so no state carries over between parses.
        /// </summary>
        private static ILiteCommandLineArguments Parse(params string[] args) => new LiteCommandLineParametersParser().Parse(args);

        [Fact]
        public void Credentials_and_proxy_settings_come_from_the_command_line()
        {
            var args = Parse(
                "lite.exe",
                "abprof.username=jdoe",
                "toolbar.identityProvider=CIDP",
                "toolbar.proxy.address=\"http://127.0.0.1:3128\"",
                "TOOLBAR.PROXY.CREDENTIAL.USERNAME=proxyuser",
                "toolbar.proxy.credential.password=secret",
                "toolbar.proxy.credential.domain=CORP",
                "toolbar.proxy.type=Manual");

            Assert.Equal("jdoe", args.UserCredentials.UserName);
            // The identity provider appears both on the credentials and as its own property.
            Assert.Equal(IdentityProviderType.CIDP, args.UserCredentials.IdentityProvider);
            Assert.Equal(IdentityProviderType.CIDP, args.IdentityProvider);
            Assert.Equal("http://127.0.0.1:3128", args.ProxySettings.ProxyAddress);
            Assert.Equal("proxyuser", args.ProxySettings.ProxyUserName);
            Assert.Equal("secret", args.ProxySettings.ProxyPassword);
            Assert.Equal("CORP", args.ProxySettings.Domain);
            Assert.Equal("Manual", args.ProxySettings.ProxyType);
        }

        [Fact]
        public void Absent_null_or_conflicting_values_give_null()
        {
            var args = Parse(
                "toolbar.proxy.address=NULL",
                "toolbar.proxy.credential.username=a",
                "toolbar.proxy.credential.username=b",
                "toolbar.identityProvider=unknown");

            Assert.Null(args.ProxySettings.ProxyAddress);
            Assert.Null(args.ProxySettings.ProxyUserName);
            Assert.Null(args.ProxySettings.ProxyPassword);
            Assert.Null(args.UserCredentials.UserName);
            Assert.Null(args.UserCredentials.IdentityProvider);
        }

        [Fact]
        public void A_value_repeated_with_spaces_counts_once()
        {
            // Values are split at commas, trimmed and deduplicated: "a, b,a" gives a and b in
            // their first-seen order, and the repeated user name collapses to one.
            var args = Parse("abprof.username=jdoe, jdoe", "ngl.appKey=a, b,a");

            Assert.Equal("jdoe", args.UserCredentials.UserName);
            Assert.Equal(new[] { "a", "b" }, args.AppKeys);
            // AppName is the first of the app keys.
            Assert.Equal("a", args.AppName);
        }

        [Fact]
        public void The_saml_handed_on_by_a_second_instance_is_read_whole()
        {
            // Encodes the two SAML strings the same way a second instance hands them on; the
            // parser must decode the whole value rather than split it.
            var saml = ToolbarLiteHelper.EncodeSamls("websso".ToSecureString(), "cidp".ToSecureString());

            var args = Parse("ngl.saml=" + saml);

            Assert.Equal("websso", args.SamlCollection.WebSsoSaml.ToPlainString());
            Assert.Equal("cidp", args.SamlCollection.CidpSaml.ToPlainString());
        }

        [Fact]
        public void Package_arguments_holding_a_comma_are_read_whole()
        {
            // This value is not split at its comma, unlike the app keys above.
            var args = Parse("ngl.appPackageArguments=ids=1,2 mode=fast");

            Assert.Equal("ids=1,2 mode=fast", args.PackageArguments);
        }

        [Fact]
        public void Defaults_apply_to_missing_app_and_login_arguments()
        {
            var args = Parse("ngl.appPackageArguments=", "ngl.parentLoginType=nonsense", "ngl.useTransparentAuthentication=TRUE");

            // An empty value gives an empty string, while Parse() with no arguments gives null.
            Assert.Equal(string.Empty, args.PackageArguments);
            Assert.Null(Parse().PackageArguments);
            Assert.Null(args.AppName);
            Assert.Empty(args.AppKeys);
            // With no login type given, LoginType falls back to Password, while the unknown
            // ParentLoginType gives null.
            Assert.Equal(LoginType.Password, args.LoginType);
            Assert.Null(args.ParentLoginType);
            // The upper-case TRUE is not read as true.
            Assert.False(args.UseTransparentAuthentication);
            Assert.Null(args.SamlCollection);
        }

        [Fact]
        public void Arguments_are_parsed_from_the_startup_parameters_once_they_are_read()
        {
            var startup = new StartupParametersHolder();
            var provider = new LiteCommandLineArgumentsProvider(startup, () => new LiteCommandLineParametersParser(), null);

            // Reading before any startup parameters are set throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => provider.LiteCommandLineArguments);

            startup.StartupParameters = new StartupParameters(new[] { "lite.exe", "ngl.location=c:\\ngl", "ngl.userNumber=7" });
            // The check after setting the parameters uses a new provider.
            var other = new LiteCommandLineArgumentsProvider(startup, () => new LiteCommandLineParametersParser(), null);

            Assert.Equal("c:\\ngl", other.LiteCommandLineArguments.NgLiteLocation);
            Assert.Equal(7, other.LiteCommandLineArguments.UserNumber);
            // The parsed arguments are kept and the same object is returned on every read.
            Assert.Same(other.LiteCommandLineArguments, other.LiteCommandLineArguments);
        }

        private class StartupParametersHolder : IStartupParametersProvider
        {
            public IStartupParameters StartupParameters { get; set; }

            public void ReadStartupParameters()
            {
            }
        }
    }
}
