using Autofac;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.DataAccess.Wcf;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Xunit;

namespace BrariVan.Tests.DataAccess
{
    // The three data access modules, registered as the Toolbar and Toolbar Lite container
    // builders register them, build one container under Mono.
    public class DataAccessModulesTests
    {
        [Fact]
        public void The_data_access_modules_build_a_container_that_serves_their_sign_in_rules_and_one_autopush_client()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<DataAccessAutofacModule>();
            builder.RegisterModule<DataAccessHttpAutofacModule>();
            builder.RegisterModule<DataAccessWcfAutofacModule>();
            builder.RegisterInstance(new ToolbarContext()).As<IToolbarContext>();
            builder.RegisterInstance(new JsonSerializer()).As<IJsonSerializer>();
            builder.RegisterInstance(new Version()).As<IToolbarVersionProvider>();
            builder.RegisterInstance(new NoHttp()).As<IHttpClientFactory>();

            using (var container = builder.Build())
            {
                var rules = container.Resolve<IRequiredAuthenticationProvider>();
                Assert.True(rules.Matches(RequiredAuthentication.TwoFA, LoginType.SecurId));
                Assert.False(rules.Matches(RequiredAuthentication.TwoFA, LoginType.Password));
                Assert.True(rules.Matches(RequiredAuthentication.Password, LoginType.IntegratedWindowsAuthentication));

                var autopush = container.Resolve<IAutopushAnalyticServiceClient>();
                Assert.Same(autopush, container.Resolve<IPublicAutopushAnalyticServiceClient>());
                Assert.Same(autopush, container.Resolve<IComprehensiveAutopushAnalyticServiceClient>());
            }
        }

        private class Version : IToolbarVersionProvider
        {
            public string Version => "1.0.0.1";
            public bool IsDevVersion => false;
            public System.Version AssemblyVersion => new System.Version(1, 0, 0, 1);
        }

        private class NoHttp : IHttpClientFactory
        {
            public IHttpClientFacade Create(bool keepAlive, System.TimeSpan requestTimeout, bool retryOnFail, bool allowAutoRedirect = true,
                System.Net.CookieContainer overrideCookieContainer = null, string sessionId = null) => throw new System.NotSupportedException();

            public IHttpClientFacade Create(System.Net.IWebProxy proxy, bool keepAlive, System.TimeSpan requestTimeout, bool retryOnFail,
                bool allowAutoRedirect = true) => throw new System.NotSupportedException();

            public IHttpClientFacade Create(System.Uri baseAddress, bool keepAlive, System.TimeSpan requestTimeout, bool retryOnFail,
                bool allowAutoRedirect = true, System.Action<System.Net.Http.Headers.HttpRequestHeaders> defaultHeadersSetup = null,
                System.Net.CookieContainer overrideCookieContainer = null) => throw new System.NotSupportedException();
        }
    }
}
