/*
 * Covers ApplicationStartup, which runs startup and post-startup steps, and the connectivity and
 * probing steps. Steps arrive as Autofac Meta-wrapped Lazy instances, and their
 * StartupStepMetaData.ExecutionOrder decides the order. FakeStep records its name into _performed,
 * so the tests compare the actual order. The connectivity tests build
 * InitializeConnectivityAndCheckForUpdate over a real LocationSelectionService fed by
 * UpdateServer, which answers per location object, and by LocationList, whose first entry is the
 * default. Each of those tests starts from a StartupContext whose ToolbarContext already holds
 * that default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac.Features.Metadata;
using BrariVan.Tests.Foundation;
using BrariVan.Tests.Lite;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.UI.Services;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps;
using Xunit;

namespace BrariVan.Tests.Toolbar
{
    // The toolbar's start: ApplicationStartup runs the registered steps by their ExecutionOrder
    // metadata, and the connectivity step picks the server through LocationSelectionService.
    public class ToolbarStartupTests
    {
        /// <summary>
        /// Per instance, and xUnit creates a new instance per test, so each test starts with an
        /// empty list. The second test clears the list itself between its two runs.
        /// </summary>
        private readonly List<string> _performed = new List<string>();

        [Fact]
        public async Task Startup_steps_run_in_execution_order_then_the_post_startup_steps_in_theirs()
        {
            // The steps are passed out of order: startup steps sort to 10, 50, 110, 210 and
            // post-startup steps to 0, 5, 30. All startup steps finish before any post-startup
            // step begins. The two nulls leave out the splash service and the progress factory.
            var startup = new ApplicationStartup(
                new[] { Step("auth", 110), Step("hook", 10), Step("main ui", 210), Step("location", 50) },
                new[] { PostStep("ipc", 30), PostStep("show", 0), PostStep("launch", 5) },
                null,
                null);

            await startup.StartAsync(new ToolbarContext(), new PerfMonitor());

            Assert.Equal(new[] { "hook", "location", "auth", "main ui", "show", "launch", "ipc" }, _performed);
        }

        [Fact]
        public async Task A_failing_startup_step_ends_the_start_but_a_failing_post_startup_step_does_not()
        {
            var failingStart = new ApplicationStartup(
                new[] { Step("hook", 10), Step("auth", 110, fail: true), Step("main ui", 210) },
                new[] { PostStep("show", 0) },
                null,
                null);
            // auth at 110 throws, and StartAsync fails with that exception type. main ui at 210
            // never runs, and neither does the post-startup step show.
            await Assert.ThrowsAsync<InvalidOperationException>(() => failingStart.StartAsync(new ToolbarContext(), new PerfMonitor()));
            Assert.Equal(new[] { "hook", "auth" }, _performed);

            _performed.Clear();
            var failingPost = new ApplicationStartup(
                new[] { Step("hook", 10) },
                new[] { PostStep("show", 0), PostStep("launch", 5, fail: true), PostStep("ipc", 30) },
                null,
                null);
            await failingPost.StartAsync(new ToolbarContext(), new PerfMonitor());
            // launch fails at order 5, yet ipc at 30 still runs and StartAsync completes without
            // throwing.
            Assert.Equal(new[] { "hook", "show", "launch", "ipc" }, _performed);
        }

        [Fact]
        public async Task Steps_get_the_toolbar_settings_and_the_login_name_the_last_session_left()
        {
            var seen = new List<string>();
            // A startup step and a post-startup step both read LastLoginName and
            // LastToolbarSettings. The fifth constructor argument supplies the saved
            // ToolbarSettings, whose LastUserName becomes the login name.
            var startup = new ApplicationStartup(
                new[] { new Meta<Lazy<IStartupStep>, StartupStepMetaData>(new Lazy<IStartupStep>(() => new Act(c => seen.Add(c.LastLoginName + ":" + string.Join(",", c.LastToolbarSettings.ApplicationsToRestore)))), new StartupStepMetaData { ExecutionOrder = 60 }) },
                new[] { new Meta<Lazy<IPostStartupStep>, StartupStepMetaData>(new Lazy<IPostStartupStep>(() => new Act(c => seen.Add(c.LastLoginName + ":" + string.Join(",", c.LastToolbarSettings.ApplicationsToRestore)))), new StartupStepMetaData { ExecutionOrder = 5 }) },
                null,
                null,
                new SavedSettings(new ToolbarSettings { LastUserName = "jdoe", ApplicationsToRestore = new[] { "MAIL" } }));

            await startup.StartAsync(new ToolbarContext(), new PerfMonitor());

            // Each entry is the login name, a colon, then the apps to restore joined by commas.
            Assert.Equal(new[] { "jdoe:MAIL", "jdoe:MAIL" }, seen);
        }

        [Fact]
        public async Task The_splash_shows_the_startup_progress_the_steps_report_and_closes_before_the_post_startup_steps()
        {
            var splash = new LiteStartupWorkflowTests.Splash();
            var progress = new LiteStartupWorkflowTests.Progress();
            var splashClosedForPostStep = false;
            // The startup step reports LoadingConfiguration through the context. The post-startup
            // step notes whether the splash was already disposed when it ran.
            var startup = new ApplicationStartup(
                new[] { new Meta<Lazy<IStartupStep>, StartupStepMetaData>(new Lazy<IStartupStep>(() => new Act(c => c.ReportProgress(ProgressStatus.LoadingConfiguration))), new StartupStepMetaData { ExecutionOrder = 40 }) },
                new[] { new Meta<Lazy<IPostStartupStep>, StartupStepMetaData>(new Lazy<IPostStartupStep>(() => new Act(c => splashClosedForPostStep = splash.Disposed)), new StartupStepMetaData { ExecutionOrder = 0 }) },
                new LiteStartupWorkflowTests.SplashService(splash),
                new LiteStartupWorkflowTests.ProgressFactory(progress));

            await startup.StartAsync(new ToolbarContext(), new PerfMonitor());

            // The progress view from the factory is what the splash displays, and it received the
            // status the step reported.
            Assert.Same(progress, splash.CurrentContent);
            Assert.Equal(new[] { ProgressStatus.LoadingConfiguration }, progress.Reported);
            Assert.True(splashClosedForPostStep);
        }

        [Fact]
        public async Task Connectivity_keeps_the_default_location_when_it_answers_and_takes_its_update_details()
        {
            var prod = new Location("prod", isInternal: true);
            // Collection initializer keyed by location object: prod answers at once with version
            // 2.5.1.
            var server = new UpdateServer { [prod] = Answer("2.5.1") };
            var context = Started(prod);

            await Connectivity(server, new LocationList(prod), context).Perform(context);

            Assert.Same(prod, context.ToolbarContext.Location);
            Assert.Equal("2.5.1", context.AutoUpdateDetails.Version);
            Assert.False(context.ToolbarContext.IsToolbarSafeModeOn);
        }

        [Fact]
        public async Task Connectivity_falls_back_to_an_internal_location_before_an_external_one()
        {
            var prod = new Location("prod", isInternal: true);
            var internalFallback = new Location("prod-b", isInternal: true);
            var externalFallback = new Location("prod-ext", isInternal: false);
            // prod fails, the internal fallback answers after 50 ms and the external one answers
            // at once. The internal one is still chosen, so the choice follows IsInternal and not
            // which answer arrives first.
            var server = new UpdateServer
            {
                [prod] = Failed(AutoUpdateResultType.OtherError),
                [internalFallback] = Answer("2.5.2", delayMs: 50),
                [externalFallback] = Answer("2.5.3"),
            };
            var context = Started(prod);

            await Connectivity(server, new LocationList(prod, internalFallback, externalFallback), context).Perform(context);

            Assert.Same(internalFallback, context.ToolbarContext.Location);
            Assert.Equal("2.5.2", context.AutoUpdateDetails.Version);
        }

        [Fact]
        public async Task Connectivity_uses_the_cached_package_in_safe_mode_unless_the_server_timed_out_or_the_proxy_failed()
        {
            var prod = new Location("prod", isInternal: true);

            var unreachable = Started(prod);
            // The only location fails with OtherError, and the local cache holds 2.4.0. The start
            // goes on with the cached details and turns IsToolbarSafeModeOn on.
            await Connectivity(new UpdateServer { [prod] = Failed(AutoUpdateResultType.OtherError), Cached = new Details("2.4.0") }, new LocationList(prod), unreachable).Perform(unreachable);
            Assert.Equal("2.4.0", unreachable.AutoUpdateDetails.Version);
            Assert.True(unreachable.ToolbarContext.IsToolbarSafeModeOn);

            // Timeout and ProxyError do not fall back to the cache: the step throws
            // InvalidOperationException and leaves the mode off. Each case gets a fresh context so
            // the first failure cannot affect the second.
            foreach (var failure in new[] { AutoUpdateResultType.Timeout, AutoUpdateResultType.ProxyError })
            {
                var context = Started(prod);
                await Assert.ThrowsAsync<InvalidOperationException>(() =>
                    Connectivity(new UpdateServer { [prod] = Failed(failure), Cached = new Details("2.4.0") }, new LocationList(prod), context).Perform(context));
                Assert.False(context.ToolbarContext.IsToolbarSafeModeOn);
            }
        }

        [Fact]
        public async Task Connectivity_stops_the_start_when_the_server_names_an_unreadable_version()
        {
            var prod = new Location("prod", isInternal: true);

            var context = Started(prod);
            // A success whose version string cannot be read as a version stops the start with
            // ApplicationException.
            await Assert.ThrowsAsync<ApplicationException>(() =>
                Connectivity(new UpdateServer { [prod] = Answer("latest") }, new LocationList(prod), context).Perform(context));
        }

        [Fact]
        public async Task Probing_checks_the_configured_websso_host_when_the_host_list_fails_and_no_cidp_address_is_set()
        {
            var samlConfig = new ToolbarUpdaterTests.Fake<IWebSsoSamlServiceConfig>().Returns("Url", "https://sso.example.com/saml");
            var environment = new ToolbarUpdaterTests.Fake<IEnvironment>().Returns("WebSsoSamlServiceConfig", samlConfig.Object);
            // The location is a bare fake; only its Environment and that environment's
            // WebSsoSamlServiceConfig are given values.
            var context = Started(new ToolbarUpdaterTests.Fake<ILocation>().Returns("Environment", environment.Object).Object);
            // Every HTTP GET throws HttpRequestException, so no host the step checks can be
            // reached.
            var http = new ToolbarUpdaterTests.Fake<IHttpClientFacade>().On("GetAsync", _ => throw new HttpRequestException("unreachable"));
            var analytics = new ToolbarUpdaterTests.Fake<IAutopushAnalyticServiceClient>();

            await new ProbeAuthSystemAvailabilityStep(analytics.Object, new ToolbarUpdaterTests.Fake<IHttpClientFactory>().Returns("Create", http.Object).Object)
                .Perform(context);

            // The step itself completes, and the outcome of the probing shows up as exactly one
            // analytics event.
            Assert.Single(analytics.Args("EnqueueEventPublish"));
        }

        /// <summary>
        /// Sets the location before building the StartupContext, so the connectivity step finds the
        /// default in ToolbarContext.Location.
        /// </summary>
        private static StartupContext Started(ILocation location)
        {
            var toolbarContext = new ToolbarContext();
            toolbarContext.UpdateLocation(location);
            return new StartupContext(toolbarContext, new PerfMonitor(), null, null);
        }

        private static InitializeConnectivityAndCheckForUpdate Connectivity(UpdateServer server, LocationList locations, StartupContext context)
        {
            // The step gets its locations and update answers only through
            // LocationSelectionService. That service is built over the given server and list and
            // the context's own ToolbarContext.
            return new InitializeConnectivityAndCheckForUpdate(
                new LocationSelectionService(server, locations, new CommandLineArguments(new string[0]), context.ToolbarContext));
        }

        private Meta<Lazy<IStartupStep>, StartupStepMetaData> Step(string name, int order, bool fail = false)
        {
            // The FakeStep is created only when the Lazy's Value is read. All fakes of one test
            // write to the same _performed list.
            return new Meta<Lazy<IStartupStep>, StartupStepMetaData>(
                new Lazy<IStartupStep>(() => new FakeStep(name, fail, _performed)), new StartupStepMetaData { ExecutionOrder = order });
        }

        private Meta<Lazy<IPostStartupStep>, StartupStepMetaData> PostStep(string name, int order, bool fail = false)
        {
            return new Meta<Lazy<IPostStartupStep>, StartupStepMetaData>(
                new Lazy<IPostStartupStep>(() => new FakeStep(name, fail, _performed)), new StartupStepMetaData { ExecutionOrder = order });
        }

        private static Func<Task<IAutoUpdateResult>> Answer(string version, int delayMs = 0)
        {
            return async () =>
            {
                // Task.Delay(0) completes at once, so the default answer is immediate. A positive
                // delay lets a test make one location answer later than another.
                await Task.Delay(delayMs);
                return new Result(new Details(version), AutoUpdateResultType.Success);
            };
        }

        private static Func<Task<IAutoUpdateResult>> Failed(AutoUpdateResultType resultType)
        {
            // A failure carries no update details, only its result type.
            return () => Task.FromResult<IAutoUpdateResult>(new Result(null, resultType));
        }

        /// <summary>
        /// Wraps a delegate so a test can inspect the StartupContext from either kind of step.
        /// </summary>
        private sealed class Act : IStartupStep, IPostStartupStep
        {
            private readonly Action<StartupContext> _act;

            public Act(Action<StartupContext> act)
            {
                _act = act;
            }

            public string Description => "act";

            public Task Perform(StartupContext startupContext)
            {
                _act(startupContext);
                return Task.CompletedTask;
            }
        }

        // Holds the settings file's ToolbarSettings; nothing else is read at start.
        private sealed class SavedSettings : ISettingsProvider
        {
            private readonly ToolbarSettings _toolbarSettings;

            public SavedSettings(ToolbarSettings toolbarSettings)
            {
                _toolbarSettings = toolbarSettings;
            }

            /// <summary>
            /// The pattern match returns the held ToolbarSettings when T is ToolbarSettings or a
            /// type it derives from. Any other type gets a new default instance.
            /// </summary>
            public T GetSettings<T>() where T : new() => _toolbarSettings is T settings ? settings : new T();
            public Task<T> GetSettingsAsync<T>() where T : new() => Task.FromResult(GetSettings<T>());
            /// <summary>
            /// The remaining members throw, so a start that reads or writes any other setting fails
            /// the test.
            /// </summary>
            public Task<T> GetUserAccountSettingsAsync<T>() where T : new() => throw new NotSupportedException();
            public bool TryLoadSettings<T>(out T value, bool isPerUserSettings = false) => throw new NotSupportedException();
            public Task SaveSettingsAsync<T>(T settings) => throw new NotSupportedException();
            public Task UpdateSettings<T>(Func<T, T> settings) where T : new() => throw new NotSupportedException();
            public Task UpdateSettings<T>(ActionRef<T> updateAction) where T : struct => throw new NotSupportedException();
            public Task UpdateSettings<T>(Action<T> updateAction) where T : class, new() => throw new NotSupportedException();
            public Task UpdateUserAccountSettings<T>(Func<T, T> settings) where T : new() => throw new NotSupportedException();
            public Task UpdateUserAccountSettings<T>(Action<T> updateAction) where T : class, new() => throw new NotSupportedException();
            public void ClearCaches() { }
        }

        private sealed class FakeStep : IStartupStep, IPostStartupStep
        {
            private readonly string _name;
            private readonly bool _fail;
            private readonly List<string> _performed;

            public FakeStep(string name, bool fail, List<string> performed)
            {
                _name = name;
                _fail = fail;
                _performed = performed;
            }

            public string Description => _name;

            public async Task Perform(StartupContext startupContext)
            {
                Assert.NotNull(startupContext);
                // Yield makes every step finish asynchronously, so the order assertions hold only
                // if ApplicationStartup awaits each step before starting the next.
                await Task.Yield();
                // The name is added before the throw, which is why a failing step still appears in
                // the recorded order.
                _performed.Add(_name);
                if (_fail)
                {
                    throw new InvalidOperationException(_name + " failed");
                }
            }
        }

        // Answers each location as the test set it up; a location not set up fails.
        private sealed class UpdateServer : Dictionary<ILocation, Func<Task<IAutoUpdateResult>>>, IAutoUpdateServiceClient
        {
            public IToolbarAutoUpdateDetailsDto Cached { get; set; }

            public Task<IAutoUpdateResult> TryGetToolbarUpdateInfo(ILocation location, bool saveToLocalStorage, string lastLoginName, string specificVersion = null)
            {
                // A location not in the dictionary gets an OtherError failure. Location keeps
                // default reference equality, so only the same object matches. The other
                // parameters are ignored.
                return TryGetValue(location, out var answer) ? answer() : Failed(AutoUpdateResultType.OtherError)();
            }

            public Task<IToolbarAutoUpdateDetailsDto> TryLoadingToolbarUpdateInfoFromLocalStorage()
            {
                // Stands for the local package cache. When unset it is null, leaving nothing to
                // fall back on.
                return Task.FromResult(Cached);
            }
        }

        private sealed class Result : IAutoUpdateResult
        {
            public Result(IToolbarAutoUpdateDetailsDto details, AutoUpdateResultType resultType)
            {
                AutoUpdateDetails = details;
                ResultType = resultType;
            }

            public IToolbarAutoUpdateDetailsDto AutoUpdateDetails { get; }
            public AutoUpdateResultType ResultType { get; }
        }

        private sealed class Details : IToolbarAutoUpdateDetailsDto
        {
            public Details(string version)
            {
                Version = version;
            }

            /// <summary>
            /// Only Version varies between answers; every other detail is fixed or empty.
            /// </summary>
            public string Name => "Toolbar";
            public string Location => null;
            public string Url => null;
            public string HashAlgorithm => null;
            public string Hash => null;
            public long PackageSizeBytes => 0;
            public string Version { get; }
            public string CustomParameters => null;
            public string ExecutableName => null;
            public IToolbarComponentManifestDto Manifest => null;
        }

        // The first location is the default; the others are its fallbacks.
        private sealed class LocationList : ILocationProvider
        {
            private readonly ILocation[] _locations;

            public LocationList(params ILocation[] locations)
            {
                _locations = locations;
            }

            public IEnvironment[] Environments => new IEnvironment[0];
            public ILocation[] Locations => _locations;
            /// <summary>
            /// Single throws when no location, or more than one, has the name.
            /// </summary>
            public ILocation GetLocation(string name, string overrideToolbarServerUri = null, string overrideSearchServerUri = null) => _locations.Single(l => l.Name == name);
            public ILocation[] GetLocations(string environmentName) => _locations;
            /// <summary>
            /// Returns all other locations in list order, compared by reference.
            /// </summary>
            public ILocation[] GetFallbackLocations(ILocation location) => _locations.Where(l => l != location).ToArray();
            /// <summary>
            /// The override URIs are ignored.
            /// </summary>
            public ILocation GetLocationGslb(string locationName, string overrideToolbarServerUri, string overrideSearchServerUri) => GetLocation(locationName);
            public ILocation[] GetLeafProdLocations() => _locations;
        }

        private sealed class Location : ILocation
        {
            public Location(string name, bool isInternal)
            {
                Name = name;
                IsInternal = isInternal;
            }

            /// <summary>
            /// Every location reports the same fixed URIs and flags; only Name and IsInternal
            /// differ between instances.
            /// </summary>
            public bool IsDefaultForEnvironment => false;
            public string Name { get; }
            public string EnvironmentNameWithoutSuffixes => Name;
            public LocationTier Tier => default(LocationTier);
            public IEnvironment Environment => null;
            public bool IsInternal { get; }
            public string ToolbarPackageLocationName => Name;
            public Uri ToolbarServerUri => new Uri("http://127.0.0.1/");
            public bool IsProductionLike => false;
            public bool IsProduction => false;
            public bool IsRadianz => false;
            public string GslbLocationName => Name;
            public IWebLoginConfig WebLoginConfig => null;
            public Uri AutopushAnalyticServerUri => new Uri("http://127.0.0.1/");
        }
    }
}
