/*
 * Tests how ApplicationServiceProvider turns an interop ApplicationLaunchRequestDto into
 * LaunchParameters for each InteropRequestSource. The Launches double serves as both the launch
 * service and the ordered launch manager. The provider queues the launch by app key through
 * LaunchApp<T>, which Launches runs at once, and the launch it runs records the parameters and
 * then throws. Each test therefore reads _launches.Parameters after the expected exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Synapse.Client;
using BrariVan.Toolbar.Synapse.Client.Provide;
using Xunit;

namespace BrariVan.Tests.Synapse
{
    // Interop launch requests as the Synapse and Plexus action hosts hand them to the application
    // service provider, which turns them into the toolbar's launch parameters and queues the launch
    // by app key. The launch service is the test's and ends the launch with an error.
    public class ApplicationServiceProviderTests
    {
        private readonly Launches _launches = new Launches();
        private readonly ApplicationServiceProvider _provider;

        public ApplicationServiceProviderTests()
        {
            // Both loaders give null, so the cache holds no app data; the same cache also feeds
            // the version provider.
            var appsCache = new AppsCache(() => null, () => null);
            // _launches is passed twice: first as ILaunchService and last as
            // IOrderedAppLaunchManager.
            _provider = new ApplicationServiceProvider(_launches, appsCache, new RunningApplicationRepository(null, null),
                new TimedTaskFactory(), new ApplicationVersionProvider(appsCache), null, _launches);
        }

        [Fact]
        public async Task A_synapse_launch_request_becomes_the_toolbar_launch_of_the_app_by_key()
        {
            // A request with every optional part set, so that each one can be checked in the
            // parameters.
            var request = new ApplicationLaunchRequestDto("Blotter", "Trader", ApplicationLaunchModeDto.MultiInstance, "UAT", "--desk=fx",
                new Dictionary<string, string> { ["A"] = "1" }, isTopmost: true, width: 800);

            // The launch error reaches the caller unchanged, message included, which shows the
            // queued function is the one that called LaunchApp with the key Blotter.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => _provider.LaunchApplication(request, InteropRequestSource.Synapse));

            Assert.Equal("Blotter not started", error.Message);
            Assert.Equal("Blotter", _launches.QueuedKey);
            var p = _launches.Parameters;
            // From Synapse, both referrer keys are the requesting app Trader; location, direct
            // link text, mode, topmost flag and width pass through as given.
            Assert.Equal((LaunchReferrer.Synapse, "Trader", "Trader", "UAT", "--desk=fx", LaunchMode.MultiInstance, true, 800),
                (p.Referrer, p.ReferrerAppKey, p.BackwardCompatibleReferrerAppKey, p.LocationName, p.DirectLinkParameters, p.LaunchMode, p.IsTopmost, p.Width));
            Assert.Equal("1", p.EnvironmentVariables["A"]);
            // Each launch gets a new instance id, a GUID in string form.
            Assert.True(Guid.TryParse(p.AppInstanceId, out _));
        }

        [Fact]
        public async Task A_plexus_request_is_attributed_to_the_broker_and_the_default_mode_leaves_the_choice_to_the_launcher()
        {
            // Only key, requester and Default mode are given; the optional parts keep their
            // defaults.
            var request = new ApplicationLaunchRequestDto("Blotter", "Trader", ApplicationLaunchModeDto.Default);

            await Assert.ThrowsAsync<InvalidOperationException>(() => _provider.LaunchApplication(request, InteropRequestSource.Plexus));

            var p = _launches.Parameters;
            // From Plexus, the backward compatible referrer key is PlexusBroker instead of the
            // caller, and Default mode maps to no LaunchMode at all.
            Assert.Equal((LaunchReferrer.Plexus, "Trader", "PlexusBroker", (LaunchMode?)null), (p.Referrer, p.ReferrerAppKey, p.BackwardCompatibleReferrerAppKey, p.LaunchMode));
        }

        [Fact]
        public async Task A_toolbar_plexus_api_request_keeps_the_caller_as_referrer_app()
        {
            var request = new ApplicationLaunchRequestDto("Blotter", "Trader", ApplicationLaunchModeDto.SingleInstance);

            await Assert.ThrowsAsync<InvalidOperationException>(() => _provider.LaunchApplication(request, InteropRequestSource.ToolbarPlexusApi));

            var p = _launches.Parameters;
            // ToolbarPlexusApi also counts as a Plexus referrer, but unlike the Plexus source it
            // keeps Trader as the backward compatible referrer key; SingleInstance passes through.
            Assert.Equal((LaunchReferrer.Plexus, "Trader", LaunchMode.SingleInstance), (p.Referrer, p.BackwardCompatibleReferrerAppKey, p.LaunchMode));
        }

        /// <summary>
        /// Records the queued app key and the launched parameters; every member the provider is not
        /// expected to use throws NotSupportedException.
        /// </summary>
        private sealed class Launches : ILaunchService, IOrderedAppLaunchManager
        {
            public string QueuedKey;
            public LaunchParameters Parameters;

            /// <summary>
            /// Stores the parameters before throwing, so they can still be read after the failed
            /// launch.
            /// </summary>
            public Task<IRunningApplication> LaunchApp(string appKey, LaunchParameters launchParameters)
            {
                Parameters = launchParameters;
                throw new InvalidOperationException(appKey + " not started");
            }

            /// <summary>
            /// Runs the launch at once instead of ordering it, so the task the provider awaits is
            /// the launch's own task.
            /// </summary>
            public Task<T> LaunchApp<T>(string key, Func<Task<T>> launchAppFunc)
            {
                QueuedKey = key;
                return launchAppFunc();
            }

            public Task<IRunningApplication> LaunchApp(ILaunchable launchable, LaunchParameters launchParameters) => throw new NotSupportedException();
            public Task<Exception> LaunchAppWithErrorHandling(ILaunchable launchable, LaunchParameters launchParameters) => throw new NotSupportedException();
            public Task<Task<Exception>> StartAppLaunchWithErrorHandling(ILaunchable launchable, LaunchParameters launchParameters) => throw new NotSupportedException();
            public Task<Exception> LaunchAppWithErrorHandling(string appKey, LaunchParameters launchParameters) => throw new NotSupportedException();
            public Task LaunchApps(IEnumerable<LaunchTask<UiKey?>> launchRequests) => throw new NotSupportedException();
            public Task LaunchAppsWithoutStrategy(IEnumerable<LaunchTask<string>> launchRequests) => throw new NotSupportedException();
            public Task LaunchApp(string key, Func<Task> launchAppFunc) => throw new NotSupportedException();
            public Task<T> LaunchApp<T>(UiKey areaId, Func<Task<T>> launchAppFunc) => throw new NotSupportedException();
            public Task StopWaitingForLaunch(string launchTaskKey) => throw new NotSupportedException();
            public Task TrySetTopPriority(string launchTaskKey) => throw new NotSupportedException();
        }
    }
}
