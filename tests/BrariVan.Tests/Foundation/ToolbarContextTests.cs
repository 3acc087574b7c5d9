using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    public class ToolbarContextTests
    {
        [Theory]
        [InlineData("PRODEXTUS", "EXTUS", "US", "PROD")]
        [InlineData("PRODINTSG", "INTSG", "SG", "PROD")]
        [InlineData("UATEXT", "UATEXT", "UK", "UAT")]
        [InlineData("SITUK", "SITUK", "UK", "SIT")]
        public void Connected_location_name_gives_its_region_subfolder_and_environment(string name, string subfolder, string region, string environment)
        {
            var context = new ToolbarContext();

            context.UpdateConnectedLocationName(name, ConnectedLocationUpdateSource.InitialConfiguration);

            Assert.Equal(name, context.ConnectedLocation.Name);
            Assert.Equal(subfolder, context.ConnectedLocation.LocationSubfolder);
            Assert.Equal(region, context.ConnectedLocation.Region);
            Assert.Equal(environment, ((ConnectedLocation)context.ConnectedLocation).EnvironmentNameWithoutIntExtSuffix);
        }

        [Fact]
        public void The_same_connected_location_name_keeps_the_existing_location()
        {
            var context = new ToolbarContext();
            context.UpdateConnectedLocationName("PRODEXTUS");
            var first = context.ConnectedLocation;

            context.UpdateConnectedLocationName("PRODEXTUS");
            Assert.Same(first, context.ConnectedLocation);

            context.UpdateConnectedLocationName("PRODEXTUK");
            Assert.NotSame(first, context.ConnectedLocation);
        }

        [Fact]
        public async Task Shutdown_starts_once_and_shutting_down_waits_for_every_registered_operation_even_a_failing_one()
        {
            var context = new ToolbarContext();
            var finished = new List<string>();
            context.ToolbarShuttingDown += register => register(async () =>
            {
                await Task.Delay(50);
                lock (finished) finished.Add("slow");
            });
            context.ToolbarShuttingDown += register => register(() => throw new InvalidOperationException("broken handler"));
            context.ToolbarShuttingDown += register => register(() =>
            {
                lock (finished) finished.Add("fast");
                return Task.CompletedTask;
            });

            Assert.True(context.TryStartShutdown());
            Assert.False(context.TryStartShutdown());
            Assert.True(context.IsShuttingDown);

            await context.OnToolbarShuttingDown();

            Assert.Equal(new[] { "fast", "slow" }, finished.OrderBy(name => name));
        }

        [Fact]
        public async Task Shutdown_phase_fails_when_a_registered_operation_fails()
        {
            var context = new ToolbarContext();
            context.ToolbarShutdown += register => register(() => Task.FromException(new InvalidOperationException("broken")));

            await Assert.ThrowsAsync<InvalidOperationException>(() => context.OnToolbarShutdown());
        }

        [Fact]
        public async Task Waiters_for_the_start_are_released_when_the_toolbar_has_started()
        {
            var context = new ToolbarContext();
            var started = 0;
            context.ToolbarStarted += () => started++;
            var wait = context.WaitTillToolbarStarted;
            Assert.False(wait.IsCompleted);

            context.OnToolbarStarted();
            context.OnToolbarStarted();

            await wait;
            Assert.True(context.ToolbarHasStarted);
            Assert.Equal(2, started);
        }

        [Fact]
        public async Task A_login_made_while_the_saml_is_being_updated_is_not_overwritten_by_the_earlier_user()
        {
            var context = new ToolbarContext();
            var expiry = DateTimeOffset.UtcNow.AddHours(1);
            Session SessionOf(string user, IReadOnlyList<string> linked) => Session.CreateNew(IdentityProviderType.WebSSO, new System.Security.SecureString(), user,
                LoginType.Password, false, false, false, WebSsoConnectionType.WebSSO, expiry, null, linkedSecondaryLogins: linked);
            context.LoggedIn(SessionOf("ann", new List<string>()));
            var bob = SessionOf("bob", null);
            Task login = null;
            // Bob logs in on another thread while ann's updated session is being compared.
            var linked = new LoginWhileCompared(() => { login = Task.Run(() => context.LoggedIn(bob)); login.Wait(500); });

            context.UpdateSaml(SessionOf("ann", linked));
            await login;

            Assert.Same(bob, context.Session);
        }

        private sealed class LoginWhileCompared : List<string>
        {
            private readonly Action _onCompare;
            public LoginWhileCompared(Action onCompare) => _onCompare = onCompare;
            public override bool Equals(object obj) { _onCompare(); return true; }
            public override int GetHashCode() => 0;
        }
    }
}
