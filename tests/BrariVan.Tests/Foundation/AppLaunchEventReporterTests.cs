/*
 * Drives AppLaunchEventReporter through AppLaunchEventProvider and captures what it sends to the
 * IMISServiceClient. Each test instance builds a fresh provider and Mis recorder, and the
 * constructor initializes the reporter on them before any report is made. Reports reach Mis
 * asynchronously, so Single polls a collection until something arrives, waits briefly for anything
 * further, and then requires exactly one item. Apps are created by CreateApp from a minimal
 * AppDetails and real directory providers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.Certificates;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.UserSettings;
using Xunit;
using ShutdownReason = BrariVan.Toolbar.DataAccess.Analytic.ShutdownReason;

namespace BrariVan.Tests.Foundation
{
    // Launch outcomes as the launcher reports them to the event provider, and what the reporter
    // (registered as a toolbar application service) sends on to the usage-analytics service.
    public class AppLaunchEventReporterTests
    {
        private readonly AppLaunchEventProvider _provider = new AppLaunchEventProvider();
        private readonly Mis _mis = new Mis();

        public AppLaunchEventReporterTests()
        {
            // Initialization is awaited synchronously so the reporter is in place before any test
            // reports a launch; the reporter itself isn't kept, and the tests see it only through
            // what arrives in Mis.
            new AppLaunchEventReporter(_mis, _provider).Initialize().Wait();
        }

        [Fact]
        public async Task A_launched_exe_app_is_reported_as_a_technical_and_a_business_launch()
        {
            // An exe app opened from search, with "Finder" as the referring app.
            var message = new ExeAppLaunchMessageFactory().Create(CreateApp<ExeApp>(AppType.Exe, "Notes"), new LaunchParameters(LaunchReferrer.Search, referrerAppKey: "Finder"));
            // The timer starts here; the 30 ms delay before the terms step is recorded is what
            // becomes the terms check duration.
            message.PerformanceMonitor.StartTimer();
            await Task.Delay(30);
            message.PerformanceMonitor.RecordStep("Getting unaccepted terms", StepReference.GetUnacceptedTermsEnd);

            // The second argument is passed as null.
            _provider.ReportLaunched(message, null);

            var tech = await Single(_mis.Tech);
            Assert.Equal(LaunchResult.Launched, tech.Result);
            Assert.Equal(AppLaunchType.PreInstalled, tech.AppType);
            Assert.Equal(VisualContainer.Simple, tech.VisualContainer);
            // A successful launch carries an empty reason.
            Assert.Equal(("Notes", LaunchReferrer.Search, "Finder", ""), (tech.AppKey, tech.Referrer, tech.ReferrerAppKey, tech.Reason));
            var launch = await Single(_mis.Launched);
            // Name and key are both "Notes" because CreateApp sets them to the same value; the
            // instance id must come from the message.
            Assert.Equal(("Notes", "Notes", LaunchReferrer.Search, "Finder", message.AppInstanceId), (launch.AppName, launch.AppKey, launch.Referrer, launch.ReferrerAppKey, launch.AppInstanceId));
            // The terms step's time is reported as the terms check, not as the update.
            Assert.InRange(launch.TermAndConditionsCheckDuration.TotalMilliseconds, 25, 10000);
            // No update step was recorded, so the update duration is zero.
            Assert.Equal(TimeSpan.Zero, launch.UpdateDuration);
        }

        [Fact]
        public async Task A_failed_desktop_shell_launch_is_reported_with_its_reason_as_hosted_in_a_control()
        {
            // A desktop shell app at version "1.0.0", launched while a layout is restored.
            var message = new DesktopShellAppLaunchMessage(CreateApp<DesktopShellApp>(AppType.DesktopShellEntryPoint, "Blotter"), "1.0.0", new LaunchParameters(LaunchReferrer.RestoreLayout));

            _provider.ReportLaunchFailed(message, new InvalidOperationException("no bundle"));

            var tech = await Single(_mis.Tech);
            // A desktop shell entry point is reported as MagnetoEntryPoint in a Magneto container,
            // and the exception message becomes the reason.
            Assert.Equal((LaunchResult.Failed, AppLaunchType.MagnetoEntryPoint, VisualContainer.Magneto, "no bundle"), (tech.Result, tech.AppType, tech.VisualContainer, tech.Reason));
            // Mis records failures as the app key, a colon and the reason.
            Assert.Equal("Blotter: no bundle", await Single(_mis.FailedToStart));
        }

        [Fact]
        public async Task A_cancelled_launch_of_an_embedded_app_sends_only_the_technical_event()
        {
            // The broker is one of the toolbar's embedded apps, whose launches skip MIS reporting.
            var message = new ExeAppLaunchMessageFactory().Create(CreateApp<ExeApp>(AppType.Exe, "PlexusBroker"), new LaunchParameters(LaunchReferrer.MyApps));
            // For this app key, the message is marked to skip MIS reporting.
            Assert.True(message.SkipMisReporting);

            _provider.ReportLaunchCancelled(message, "user closed the splash");

            var tech = await Single(_mis.Tech);
            Assert.Equal((LaunchResult.Cancelled, "user closed the splash"), (tech.Result, tech.Reason));
            // Gives any further report time to arrive before checking that no failure event was
            // sent.
            await Task.Delay(200);
            Assert.Empty(_mis.FailedToStart);
        }

        /// <summary>
        /// Polls every 20 ms for up to 20 seconds, then waits 100 ms more so a duplicate report
        /// would also be counted before Assert.Single checks for exactly one item.
        /// </summary>
        private static async Task<T> Single<T>(BlockingCollection<T> sent)
        {
            var stopwatch = Stopwatch.StartNew();
            while (sent.Count == 0)
            {
                Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(20), "Nothing was reported in time");
                await Task.Delay(20);
            }
            await Task.Delay(100);
            return Assert.Single(sent);
        }

        /// <summary>
        /// T must have a constructor taking the details and a ToolbarDirectoriesProvider, as ExeApp
        /// and DesktopShellApp do here; a missing constructor makes Activator throw.
        /// </summary>
        private static T CreateApp<T>(AppType type, string key)
        {
            // A single default location and empty package and attribute lists; the desktop shell
            // keys are set for every type, and the entry point key is the app key.
            var details = new AppDetails
            {
                AppId = 7,
                AppType = type,
                AppKey = key,
                Name = key,
                DisplayName = key,
                AllowLaunch = true,
                DefaultLocationName = "Default",
                Locations = new[] { new AppLocation("Default", "notes.exe", 0) },
                PackageLocations = new PackageLocation[0],
                Attributes = new List<AppAttribute>(),
                DesktopShellBundleAppKey = "Desk",
                DesktopShellEntryPointKey = key,
            };
            // The directory providers are built over the assembly that contains
            // ToolbarDirectoriesProvider.
            var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            return (T)Activator.CreateInstance(typeof(T), details, new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly));
        }

        /// <summary>
        /// Only the three calls a launch report should make are recorded; every other member throws
        /// NotSupportedException, so an unexpected call fails the test.
        /// </summary>
        private sealed class Mis : IMISServiceClient
        {
            public readonly BlockingCollection<MISAppLaunchTechEvent> Tech = new BlockingCollection<MISAppLaunchTechEvent>();
            public readonly BlockingCollection<IMISAppLaunchEvent> Launched = new BlockingCollection<IMISAppLaunchEvent>();
            public readonly BlockingCollection<string> FailedToStart = new BlockingCollection<string>();

            public Task RegisterAppLaunched(IMISAppLaunchEvent evt) { Launched.Add(evt); return Task.CompletedTask; }
            /// <summary>
            /// Only the key and reason are recorded, formatted as "key: reason" for a single string
            /// comparison.
            /// </summary>
            public Task RegisterAppFailedToStart(string appName, string appKey, string appInstanceId, string reason) { FailedToStart.Add(appKey + ": " + reason); return Task.CompletedTask; }
            public Task RegisterAppLaunchTech(MISAppLaunchTechEvent evt) { Tech.Add(evt); return Task.CompletedTask; }
            public Task RegisterAppClosed(string appName, string appKey, string appInstanceId, int exitCode, AppClosingReason reason) => throw new NotSupportedException();
            public Task RegisterFeaturedAppCall(string promoName, string location) => throw new NotSupportedException();
            public Task RegisterSystemSpec(long availableMemoryMb, string processor, string osVersion, string culture, string defaultBrowser, string flashVersion, string dotNetVersion, string availableJWSVersion, string availablePlugins, string osSessionType, bool? autostartEnabled, string[] adobeReaderVersions, string[] dotNetUpdates, IVideoAdapterInfo videoAdapterInfo, string windowsTheme) => throw new NotSupportedException();
            public Task RegisterSystemUtilization(double networkBandwidthMbytesPerSec, long networkLatencyRttMs) => throw new NotSupportedException();
            public Task RegisterUserProxy(ProxySettings proxySettings, ICertificateInfo certificate) => throw new NotSupportedException();
            public Task RegisterToolbarWindowStateEvent(ToolbarWindowState state) => throw new NotSupportedException();
            public Task RegisterToolbarLaunchedEvent(TimeSpan toolbarUpdateDuration, TimeSpan userInteractionTime) => throw new NotSupportedException();
            public Task RegisterLoginEvent(LoginType loginType, LoginResult loginResult, WebSsoConnectionType? connectionType, IdentityProviderType? identityProviderType) => throw new NotSupportedException();
            public Task RegisterSendLogs(IEnumerable<string> appNames) => throw new NotSupportedException();
            public Task RegisterSearchEvent(string queryString, SearchReferrer referrer) => throw new NotSupportedException();
            public Task<bool> RegisterToolbarClosed(long upTimeMs, ShutdownReason shutdownReason, bool gracefully = true) => throw new NotSupportedException();
            public Task RegisterPreviousToolbarClosed(Guid sessionId, ShutdownReason shutdownReason, bool gracefully, DateTime closeDate, long upTimeMs = 0) => throw new NotSupportedException();
            public Task RegisterInactivityEvent(string appName, InactivityEventType eventType) => throw new NotSupportedException();
        }
    }
}
