/*
 * Tests how LiteProxySettingsRepository builds ProxySettings from Lite's parsed command-line
 * arguments. Load parses the arguments into an ArgumentsHolder and passes it to the repository. An
 * explicit proxy type wins over an address, an address that is null or cannot be parsed changes
 * the kind chosen, and credentials need a user name. Details are filled in only for a manual proxy
 * that has a usable address.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Lite.Model.Configuration;
using BrariVan.Toolbar.Lite.Model.Proxy;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;
using Xunit;

namespace BrariVan.Tests.Lite
{
    public class LiteProxySettingsRepositoryTests
    {
        private static Task<ProxySettings> Load(params string[] args)
        {
            // The holder stands in for the provider, so the repository reads exactly these parsed
            // arguments.
            var arguments = new ArgumentsHolder { LiteCommandLineArguments = new LiteCommandLineParametersParser().Parse(args) };
            return new LiteProxySettingsRepository(arguments).LoadProxySettingsAsync();
        }

        [Fact]
        public async Task A_proxy_address_with_credentials_gives_a_manual_proxy()
        {
            var settings = await Load(
                "toolbar.proxy.address=http://127.0.0.1:3128",
                "toolbar.proxy.credential.username=proxyuser",
                "toolbar.proxy.credential.password=secret",
                "toolbar.proxy.credential.domain=CORP");

            // An address with no proxy type is treated as a manual proxy, and its port is read
            // from the address.
            Assert.Equal(ProxySettingsType.Manual, settings.Type);
            Assert.Equal(3128, settings.Details.Address.Port);
            Assert.Equal("proxyuser", settings.Details.Credential.UserName);
            Assert.Equal("secret", settings.Details.Credential.Password);
            Assert.Equal("CORP", settings.Details.Credential.Domain);
        }

        [Theory]
        [InlineData(ProxySettingsType.System, "toolbar.proxy.type=SYSTEM", "toolbar.proxy.address=http://127.0.0.1:3128")]
        [InlineData(ProxySettingsType.None, "toolbar.proxy.type=direct", "toolbar.proxy.address=http://127.0.0.1:3128")]
        [InlineData(ProxySettingsType.None, "toolbar.proxy.type=manual", "toolbar.proxy.address=null")]
        [InlineData(ProxySettingsType.System, "toolbar.proxy.address=not-an-address", "toolbar.proxy.credential.username=proxyuser")]
        public async Task Type_and_address_choose_the_proxy_kind(ProxySettingsType expected, string first, string second)
        {
            var settings = await Load(first, second);

            Assert.Equal(expected, settings.Type);
            Assert.Null(settings.Details);
        }

        [Fact]
        public async Task Credentials_need_a_user_name_and_a_blank_domain_counts_as_none()
        {
            var anonymous = await Load("toolbar.proxy.address=http://127.0.0.1:3128", "toolbar.proxy.credential.password=secret");
            var noDomain = await Load("toolbar.proxy.address=http://127.0.0.1:3128", "toolbar.proxy.credential.username=u", "toolbar.proxy.credential.domain= ");

            // A password without a user name produces no credential.
            Assert.Null(anonymous.Details.Credential);
            Assert.Equal("u", noDomain.Details.Credential.UserName);
            // A domain that is only whitespace becomes an empty string.
            Assert.Equal(string.Empty, noDomain.Details.Credential.Domain);
        }

        private class ArgumentsHolder : ILiteCommandLineArgumentsProvider
        {
            public ILiteCommandLineArguments LiteCommandLineArguments { get; set; }

            /// <summary>
            /// Returns null for every call.
            /// </summary>
            public ICommandLineArguments ToolbaArguments => null;
        }
    }
}
