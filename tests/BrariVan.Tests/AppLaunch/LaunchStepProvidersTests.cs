/*
 * Checks that the instance launcher, resolved from an Autofac container wired as the program wires
 * it, runs each app kind's launch steps in order and then the runner. Every faked step, the
 * runner, the workspace splash service and the progress Recorder append to one shared list, and
 * each test compares that list with the sequence it expects. The real authentication step leaves
 * no entry of its own; its entry comes from the progress report it makes. Handlers on the fakes
 * are set before the container is built and the launch resolved, so the first step already sees
 * them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.LaunchSteps;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;
using RequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.RequiredAuthenticationProvider;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.RunningApplication.AppTagging;
using BrariVan.Toolbar.Foundation.Model.UserInactivity;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.LaunchService;
using BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress;
using BrariVan.Toolbar.Foundation.Workspaces;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.AppLaunch
{
    // One launch of each kind through the instance launcher as the program joins it: the step
    // provider factory and the step providers registered as the Toolbar's name-suffix scan
    // registers them (by their interfaces, each step made through its Func), the splash tracker
    // factory, and the real authentication requirement step. The other steps, the runner and the
    // events are the test's; apps skip the splash screen, whose window needs WPF.
    public class LaunchStepProvidersTests
    {
        /// <summary>
        /// Login type that the fake session reports when CreateContainer signs the context in.
        /// </summary>
        private static readonly LoginType UserLoginType = LoginType.Password;
        /// <summary>
        /// Ordered record of everything the launch touched; xUnit builds a new test class instance
        /// for each test, so every test starts with an empty list.
        /// </summary>
        private readonly List<string> _log = new List<string>();
        /// <summary>
        /// One runner for every kind: the runner factory fake returns it from Create, and each test
        /// sets its Run handler.
        /// </summary>
        private readonly ToolbarUpdaterTests.Fake<IApplicationRunner> _runner = new ToolbarUpdaterTests.Fake<IApplicationRunner>();
        /// <summary>
        /// Registered in the container so the launcher can resolve it; the theory asserts that it
        /// records no calls while a session exists.
        /// </summary>
        private readonly ToolbarUpdaterTests.Fake<IUpgradeAuthenticationService> _upgrade = new ToolbarUpdaterTests.Fake<IUpgradeAuthenticationService>();
        /// <summary>
        /// Registered in the container; only the Magneto tests give ShowSplashScreen a handler.
        /// </summary>
        private readonly ToolbarUpdaterTests.Fake<IWorkspaceSplashScreenService> _workspaceSplash = new ToolbarUpdaterTests.Fake<IWorkspaceSplashScreenService>();

        /// <summary>
        /// Each row holds a kind and its expected log without the runner entry. The four checks
        /// open every kind. For example, the "exe" row is the checks plus the three process steps,
        /// seven names in all, while the "magneto" row is the checks alone.
        /// </summary>
        public static IEnumerable<object[]> Launches()
        {
            // "authentication" is no registered fake: the Recorder writes it when the real
            // authentication step reports its check, so its place in this array pins that step
            // between sso-less mode and terms.
            var checks = new[] { "system requirements", "web sso-less mode", "authentication", "terms" };
            var process = new[] { "launch parameters", "environment", "startup token" };
            // The web row ends with 11 names. Its "environment" is the same fake that the exe and
            // java rows use.
            yield return new object[] { "web", Join(checks, "active location", "app market query", "direct link", "environment", "exclusive launch", "adk wrapper", "saml cookie") };
            yield return new object[] { "exe", Join(checks, process) };
            yield return new object[] { "java", Join(checks, process) };
            yield return new object[] { "desktop shell", Join(checks, "bundle") };
            yield return new object[] { "magneto", checks };
        }

        [Theory]
        [MemberData(nameof(Launches))]
        public async Task An_app_launch_runs_its_kind_of_steps_in_order_then_its_runner(string kind, string[] steps)
        {
            var message = CreateMessage(kind);
            var running = new ToolbarUpdaterTests.Fake<IRunningApplication>().Object;
            // Every message built here has app key "Notes", so the runner always logs "run Notes".
            _runner.On("Run", args => { _log.Add("run " + ((ILaunchMessage)args[0]).AppKey); return Task.FromResult(running); });

            using (var container = CreateContainer(new ToolbarContext()))
            {
                // The launch result must be the runner's own object, which shows that the launcher
                // hands back what Run returns.
                var result = await container.Resolve<IAppInstanceLauncher>().LaunchAsync(message, new ToolbarUpdaterTests.Fake<IAppLaunchingState>().Object, CancellationToken.None);

                Assert.Same(running, result);
            }

            // Join puts the runner entry last, so a step that is missing, extra, out of order or
            // run after the runner fails the comparison.
            Assert.Equal(Join(steps, "run Notes"), _log.ToArray());
            // No call to the upgrade service was recorded during a signed-in launch.
            Assert.Empty(_upgrade.Calls);
        }

        // A Magneto app's splash screen goes to the workspace splash screen service, which opens the
        // app's window and shows the splash in it (WPF: the service is the test's), before the steps.
        [Fact]
        public async Task A_magneto_launch_gets_its_splash_screen_from_the_workspace_splash_screen_service()
        {
            // These parameters leave skipSplashScreen unset and go straight to the static
            // overload, so no AdditionalLaunchProgress is attached; the splash is asked of the
            // workspace service instead.
            var message = CreateMessage("magneto", new LaunchParameters(LaunchReferrer.MyApps));
            _workspaceSplash.On("ShowSplashScreen", args =>
            {
                _log.Add("workspace splash " + ((IMagnetoAppLaunchMessage)args[0]).AppKey);
                // The no-op tracker wraps a Recorder, and the expected log shows that the
                // authentication report still reaches it.
                return Task.FromResult<ISplashScreenProgressTracker>(SplashScreenProgressTracker.NoOp(new Recorder(_log)));
            });
            // This runner logs nothing, so the log ends with the last check.
            _runner.On("Run", args => Task.FromResult(new ToolbarUpdaterTests.Fake<IRunningApplication>().Object));

            using (var container = CreateContainer(new ToolbarContext()))
            {
                await container.Resolve<IAppInstanceLauncher>().LaunchAsync(message, new ToolbarUpdaterTests.Fake<IAppLaunchingState>().Object, CancellationToken.None);
            }

            // The splash entry comes first, which shows that the splash is requested before any
            // step runs.
            Assert.Equal(new[] { "workspace splash Notes", "system requirements", "web sso-less mode", "authentication", "terms" }, _log);
        }

        // A saved window's area restored at start launches its app in place: the splash goes to
        // that area, whose window is already open, so the area is not prepared (no window opened).
        [Fact]
        public async Task A_restored_area_launches_its_app_into_its_own_window_without_opening_another()
        {
            var area = UiKey.Create();
            _workspaceSplash.On("ShowSplashScreen", args =>
            {
                var message = (IMagnetoAppLaunchMessage)args[0];
                // Logs the area id that the converter derives from the message and the message's
                // skip-preparation flag; both must match the area and True.
                _log.Add($"workspace splash in {new MagnetoAppLaunchMessageToAreaIdConverter().Convert(message)} skips preparation {message.SkipAreaPreparation()}");
                return Task.FromResult<ISplashScreenProgressTracker>(SplashScreenProgressTracker.NoOp(new Recorder(_log)));
            });
            // The running app hands back the message that Run received, so the test can read the
            // instance id the launch actually carried.
            _runner.On("Run", args => Task.FromResult(new ToolbarUpdaterTests.Fake<IRunningApplication>().Returns("LaunchMessage", args[0]).Object));

            using (var container = CreateContainer(new ToolbarContext()))
            {
                // Routes the area launcher's LaunchApp into the container's launcher, building the
                // Magneto message from the parameters it passes as its second argument. The area
                // and referrer can therefore reach the message only through those parameters.
                var launchService = new ToolbarUpdaterTests.Fake<ILaunchService>().On("LaunchApp", args => container.Resolve<IAppInstanceLauncher>()
                    .LaunchAsync(CreateMessage("magneto", (LaunchParameters)args[1]), new ToolbarUpdaterTests.Fake<IAppLaunchingState>().Object, CancellationToken.None));
                // Apart from the launch service, the area launcher gets empty fakes.
                var launcher = new InAreaAppLauncher(launchService.Object, new ToolbarUpdaterTests.Fake<IPlaceHolderService>().Object,
                    new AppInstanceIdsMap(new ToolbarUpdaterTests.Fake<IAppLaunchEventProvider>().Object), new ToolbarUpdaterTests.Fake<IAutopushAnalyticServiceClient>().Object);

                // RestoreLayout as the referrer marks the launch as a restored area.
                var result = await launcher.LaunchAppInArea(area, new AppAreaDescriptor("Notes", "inner layout"), LaunchReferrer.RestoreLayout, needsActivation: false);

                // The area key turns up as the launched message's AppInstanceId.
                Assert.Equal(area.ToString(), result.RunningApplication.LaunchMessage.AppInstanceId);
            }

            Assert.Equal(new[] { $"workspace splash in {area} skips preparation True", "system requirements", "web sso-less mode", "authentication", "terms" }, _log);
        }

        [Fact]
        public async Task A_launch_with_no_session_fails_at_the_authentication_step_before_the_runner()
        {
            // Without signing in, the context has no session for the real authentication step to
            // find.
            using (var container = CreateContainer(new ToolbarContext(), signedIn: false))
            {
                // The real authentication step fails the launch with this exception type, and the
                // runner is never reached.
                var error = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                    container.Resolve<IAppInstanceLauncher>().LaunchAsync(CreateMessage("exe"), new ToolbarUpdaterTests.Fake<IAppLaunchingState>().Object, CancellationToken.None));

                Assert.Contains("no active authentication session", error.Message);
            }

            // The log stops at "authentication": terms never runs and no run entry appears.
            Assert.Equal(new[] { "system requirements", "web sso-less mode", "authentication" }, _log);
        }

        private IContainer CreateContainer(ToolbarContext context, bool signedIn = true)
        {
            if (signedIn)
            {
                // The session fake answers LoginType with UserLoginType; signing in has to happen
                // before any launch.
                context.LoggedIn(new ToolbarUpdaterTests.Fake<ISession>().Returns("LoginType", UserLoginType).Object);
            }

            var builder = new ContainerBuilder();
            // As ToolbarAutofacModule's scan registers *Provider, *Step and *Factory types.
            builder.RegisterTypes(typeof(LaunchStepProviderFactory), typeof(WebAppLaunchStepProvider), typeof(DotNetLaunchStepProvider),
                    typeof(ExeAppLaunchStepProvider), typeof(JavaAppLaunchStepProvider), typeof(DesktopShellAppLaunchStepProvider),
                    typeof(MagnetoWebAppLaunchStepProvider), typeof(MagnetoAppLaunchStepProvider), typeof(MagnetoBundleAppLaunchStepProvider),
                    typeof(PackagedJavaAppLaunchStepProvider), typeof(ElectronLaunchStepProvider), typeof(PackagedAppLaunchStepProvider),
                    typeof(MeetAuthenticationRequirementsStep), typeof(SplashScreenProgressTrackerFactory))
                .AsImplementedInterfaces();
            // As FoundationModelAutofacModule and DataAccessAutofacModule register them.
            builder.RegisterType<AppInstanceLauncher>().As<IAppInstanceLauncher>();
            // One RequiredAuthenticationProvider serves the whole container.
            builder.RegisterType<RequiredAuthenticationProvider>().As<IRequiredAuthenticationProvider>().SingleInstance();

            // The same context instance that was signed in above is the one the launch reads.
            builder.RegisterInstance(context).As<IToolbarContext>();
            builder.RegisterInstance(_upgrade.Object);
            builder.RegisterInstance(new ToolbarUpdaterTests.Fake<IAppInactivityService>().Object);
            builder.RegisterInstance(new ToolbarUpdaterTests.Fake<ISamlAssertionParser>().Object);
            builder.RegisterInstance(new ToolbarUpdaterTests.Fake<IPersonalFeatureFlagManager>().Object);
            // Create returns the same runner for any app, so every kind's launch ends in _runner.
            builder.RegisterInstance(new ToolbarUpdaterTests.Fake<IApplicationRunnerFactory>().Returns("Create", _runner.Object).Object);
            builder.RegisterInstance(new ToolbarUpdaterTests.Fake<IAppLaunchEventListener>().Object);
            builder.RegisterInstance(new ToolbarUpdaterTests.Fake<IOrderedAppLaunchManager>().Object);
            builder.RegisterInstance(new ToolbarUpdaterTests.Fake<IProcessRamWatcher>().Object);
            builder.RegisterInstance(new ToolbarUpdaterTests.Fake<ISplashScreenProgressViewModelFactory>().Object);
            builder.RegisterInstance(new ToolbarUpdaterTests.Fake<ISplashScreenService>().Object);
            builder.RegisterInstance(_workspaceSplash.Object);
            // Each of these fakes logs only its name. Which of them a launch reaches, and in what
            // order, is decided by the provider registered for its kind.
            Step<ICheckSystemRequirementsLaunchStep>(builder, "system requirements");
            Step<ICheckWebSsoLessModeStep>(builder, "web sso-less mode");
            Step<ICheckTermsLaunchStep>(builder, "terms");
            Step<ICreateLaunchParametersLaunchStep>(builder, "launch parameters");
            Step<IPopulateEnvironmentVariablesLaunchStep>(builder, "environment");
            Step<ICreateStartupTokenLaunchStep>(builder, "startup token");
            Step<IDesktopShellLaunchBundleStep>(builder, "bundle");
            Step<ICheckActiveLocationLaunchStep>(builder, "active location");
            Step<IAppMarketQueryStringParametersLaunchStep>(builder, "app market query");
            Step<IApplyDirectLinkWebAppParamsStep>(builder, "direct link");
            Step<IExclusiveLaunchWrapperLaunchStep>(builder, "exclusive launch");
            Step<IAddAdkWrapperLaunchStep>(builder, "adk wrapper");
            Step<IInitializeSamlCookieLaunchStep>(builder, "saml cookie");
            return builder.Build();
        }

        /// <summary>
        /// Registers T through a delegate, so each resolve yields a new fake. Every such fake logs
        /// the same name to the shared log, and its Perform always succeeds.
        /// </summary>
        private void Step<T>(ContainerBuilder builder, string name) where T : class
        {
            // StepResult.Successful lets the launch carry on to the next step.
            builder.Register(_ => new ToolbarUpdaterTests.Fake<T>()
                    .On("Perform", args => { _log.Add(name); return Task.FromResult(StepResult.Successful()); }).Object)
                .As<T>();
        }

        // The authentication step reports its check to the splash tracker, which passes it on to
        // the launch's additional progress when the app skips the splash screen.
        private ILaunchMessage CreateMessage(string kind)
        {
            // Skipping the splash screen sends progress to the message's AdditionalLaunchProgress,
            // which this Recorder fills.
            var message = CreateMessage(kind, new LaunchParameters(LaunchReferrer.MyApps, skipSplashScreen: true));
            message.AdditionalLaunchProgress = new Recorder(_log);
            return message;
        }

        /// <summary>
        /// Only "desktop shell" gets the DesktopShellEntryPoint type; every other kind, web, java
        /// and Magneto included, is built from an Exe-typed app. All apps share key "Notes" and the
        /// same URL.
        /// </summary>
        private static ILaunchMessage CreateMessage(string kind, LaunchParameters parameters)
        {
            var type = kind == "desktop shell" ? AppType.DesktopShellEntryPoint : AppType.Exe;
            // Builds the app model of type T. The optional action fills in the details that a
            // given kind needs.
            T App<T>(Action<AppDetails> more = null) => LaunchServicesTests.CreateApp<T>(type, "Notes", "https://notes.test/", more);
            switch (kind)
            {
                case "web":
                    // The web factory is given a WebView2 browser technology for the app.
                    var engine = new BrowserEngineDescriptor(BrowserEngineType.WebView2, "webview2", "default", false, true);
                    return new WebAppLaunchMessageFactory(new MagnetoWebAppLaunchMessageFactory()).Create(App<WebApp>(details => details.BrowserTechnology = new BrowserTechnology(engine, BrowserContainerType.Default)), parameters);
                case "exe":
                    return new ExeAppLaunchMessageFactory().Create(App<ExeApp>(), parameters);
                case "java":
                    // The java app gets a runtime version of "1.8".
                    return new JavaAppLaunchMessageFactory().Create(App<JavaApp>(details => details.RuntimeVersion = "1.8"), parameters);
                case "desktop shell":
                    return new DesktopShellAppLaunchMessage(App<DesktopShellApp>(details =>
                    {
                        // The bundle key is "Desk", and the entry point key is the app's own key.
                        details.DesktopShellBundleAppKey = "Desk";
                        details.DesktopShellEntryPointKey = "Notes";
                    }), "1.0.0", parameters);
                // Any kind not listed above, "magneto" among them, becomes a Magneto message.
                default:
                    return new MagnetoAppLaunchMessageFactory().Create(App<MagnetoApp>(details => details.DesktopShellBundleAppKey = "Desk"), parameters);
            }
        }

        /// <summary>
        /// Returns a new array and leaves the input alone. For example, Join(checks, "bundle")
        /// gives the four checks followed by "bundle", five names.
        /// </summary>
        private static string[] Join(IEnumerable<string> first, params string[] rest)
        {
            var all = new List<string>(first);
            all.AddRange(rest);
            return all.ToArray();
        }

        /// <summary>
        /// Progress sink for the launch that turns only the authentication check into a log entry
        /// and ignores every other status.
        /// </summary>
        private sealed class Recorder : IProgress<IProgressStatus>
        {
            private readonly List<string> _log;

            public Recorder(List<string> log)
            {
                _log = log;
            }

            public void Report(IProgressStatus value)
            {
                if (value == ProgressStatus.CheckingAppAuthentication)
                {
                    _log.Add("authentication");
                }
            }
        }
    }
}
