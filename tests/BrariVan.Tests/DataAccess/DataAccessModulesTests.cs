/*
 * Registers DataAccessAutofacModule in a fresh Autofac container and checks the sign-in rules it
 * serves through IRequiredAuthenticationProvider, for the required authentications and login types
 * tested here.
 */
using Autofac;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using Xunit;

namespace BrariVan.Tests.DataAccess
{
    // 078's data access module, as the Toolbar and Toolbar Lite container builders register it,
    // builds a container under Mono.
    public class DataAccessModulesTests
    {
        [Fact]
        public void The_data_access_module_serves_the_sign_in_rules_for_each_required_authentication()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<DataAccessAutofacModule>();

            using (var container = builder.Build())
            {
                var rules = container.Resolve<IRequiredAuthenticationProvider>();
                // Two resolves give the same instance, so the container shares one provider.
                Assert.Same(rules, container.Resolve<IRequiredAuthenticationProvider>());
                // A TwoFA requirement is met by SecurId but not by a password, while a Password
                // requirement is also met by integrated Windows authentication.
                Assert.True(rules.Matches(RequiredAuthentication.TwoFA, LoginType.SecurId));
                Assert.False(rules.Matches(RequiredAuthentication.TwoFA, LoginType.Password));
                Assert.True(rules.Matches(RequiredAuthentication.Password, LoginType.IntegratedWindowsAuthentication));
                // Kerberos under Any starts as Password, while under TwoFA there is no initial
                // login type and the result is null.
                Assert.Equal(LoginType.Password, rules.GetInitialLoginType(LoginType.Kerberos, RequiredAuthentication.Any, false));
                Assert.Null(rules.GetInitialLoginType(LoginType.Kerberos, RequiredAuthentication.TwoFA, false));
            }
        }
    }
}
