/*
 * Builds the real launch pipeline: AppLauncher, RunningApplicationRepository, the running state
 * factory, AppInstanceLauncher, ApplicationRunnerFactory and the exe, web and desktop shell
 * runners. Only the outer edges are the private classes declared at the end of the file.
 * CreateLauncher wires a fresh pipeline and stores its repository in _repository, so it must run
 * before a test inspects running states. Launch and close events land in _events.Log as short
 * strings the tests compare. Running states report changes asynchronously, so repository checks
 * and final log entries are polled with Eventually, and every wait is bounded by Wait.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Packages.E2ESupport;
using BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using GarlaTro.Magneto.MissionControl.Contracts;
using Xunit;

namespace BrariVan.Tests.AppLaunch
{
    // Launches as the toolbar makes them: the app launcher hands the message to the app's running
    // state, which runs the instance launcher (splash, launch steps, the runner its message kind
    // maps to) and tracks the instance until it closes. The splash screen, the steps and the
    // window watcher are the test's; an exe is started as a real process.
    public class LaunchServicesTests
    {
        /// <summary>
        /// Upper bound for every poll and awaited task. It is generous because one test starts a
        /// real shell process.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        /// <summary>
        /// xUnit builds a new class instance per test, so starting shutdown in one test never
        /// affects another.
        /// </summary>
        private readonly ToolbarContext _context = new ToolbarContext();
        private readonly LaunchEvents _events = new LaunchEvents();
        private readonly WebRunner _webRunner = new WebRunner();
        /// <summary>
        /// Completes with everything the exe wrote to standard output, once the process closes that
        /// stream.
        /// </summary>
        private readonly OutputRedirector _output = new OutputRedirector();
        /// <summary>
        /// The Steps class reads this list on each launch, so steps added before LaunchAsync take
        /// part in it.
        /// </summary>
        private readonly List<ILaunchStep> _steps = new List<ILaunchStep>();
        /// <summary>
        /// Set by CreateLauncher and null until then. Each call replaces it with the repository of
        /// the new pipeline.
        /// </summary>
        private RunningApplicationRepository _repository;

        [Fact]
        public async Task An_exe_app_starts_as_a_process_with_its_arguments_and_its_exit_ends_the_app()
        {
            _context.UpdateConnectedLocationName("PRODEXTUS");
            // The location is a shell command line. The one-second sleep keeps the process alive
            // while the test subscribes to ApplicationClosed.
            var message = new ExeAppLaunchMessageFactory().Create(CreateApp<ExeApp>(AppType.Exe, "Notes", "/bin/sh -c \"echo launched-by-toolbar; sleep 1\""), new LaunchParameters(LaunchReferrer.MyApps));

            var running = await CreateLauncher().LaunchAsync(message, CancellationToken.None);
            var closed = new TaskCompletionSource<ApplicationClosedEventArgs>();
            running.ApplicationClosed += (app, args) => closed.TrySetResult(args);

            // Trim drops the newline that echo adds.
            Assert.Equal("launched-by-toolbar", (await WithTimeout(_output.Output.Task)).Trim());
            // The shell's exit code 0 is what reaches the close event and the "closed Notes 0" log
            // entry.
            Assert.Equal(0, (await WithTimeout(closed.Task)).ExitCode);
            // The close is reported to the listener on another thread, after ApplicationClosed.
            await Eventually(() => _events.Log.Count == 3);
            Assert.Equal(new[] { "launching Notes", "launched Notes", "closed Notes 0" }, _events.Log);
            // Once closed, the Notes state leaves the repository; this also happens a little after
            // the close event.
            await Eventually(() => !_repository.TryGetApplicationRunningState("Notes", out _));
        }

        [Fact]
        public async Task A_web_app_goes_to_the_web_runner_and_stays_running_until_its_browser_ends()
        {
            // The app object is an ExeApp, but the message is a web launch message, and the test
            // expects it to reach the web runner.
            var message = new WebLaunchMessage(CreateApp<ExeApp>(AppType.Web, "Portal", "https://portal.test/"), new LaunchParameters(LaunchReferrer.Search));

            var running = await CreateLauncher().LaunchAsync(message, CancellationToken.None);

            // The runner received the same message object the test created.
            Assert.Same(message, _webRunner.Launched);
            // While the browser process lives, the Portal state is running and holds exactly the
            // instance LaunchAsync returned.
            Assert.True(_repository.TryGetApplicationRunningState("Portal", out var state));
            Assert.True(state.IsRunning);
            Assert.Same(running, Assert.Single(state.Instances));

            // Exit sets the exit code and raises Exited on the browser process, which ends the
            // running application with code 0.
            _webRunner.Browser.Exit(0);
            await Eventually(() => !_repository.TryGetApplicationRunningState("Portal", out _));
            // Only the last log entry is checked, because the close is added after the launch
            // entries.
            Assert.Equal("closed Portal 0", _events.Log[_events.Log.Count - 1]);
        }

        [Fact]
        public async Task A_web_app_opens_on_its_engine_in_a_window_and_ends_when_the_window_closes()
        {
            // The descriptor is later compared by reference, so the host cache must be asked for
            // this exact engine.
            var engine = new BrowserEngineDescriptor(BrowserEngineType.Chromium, "chromium", "default", false, true);
            // The 800 and 600 given here must come back as the window's width and height, and
            // ScrollBarMode.Hidden as the app's scroll bar mode.
            var message = new WebLaunchMessage(CreateApp<ExeApp>(AppType.Web, "Portal", "https://portal.test/"), new LaunchParameters(LaunchReferrer.Search))
            {
                WebAppDetails = new WebAppLaunchDetails(true, ScrollBarMode.Hidden, false, 800, 600, AppInitialWindowState.Default, new BrowserTechnology(engine, BrowserContainerType.Default),
                    false, null, WebAuthenticationType.ProvideWebSSOCookies, ExpiredSsoCookieStrategy.DoNothing, false, false, null, false),
            };
            // One object acts as host cache, app factory, settings provider and window factory,
            // and is also the window. Every call the runner makes is therefore recorded in one
            // place.
            var browsers = new WebBrowsers();
            // The real web runner and browser app launcher run on top of the test's browser
            // objects.
            var runner = new WebApplicationRunner(new WebBrowserAppLauncher(browsers, browsers, browsers), browsers);

            var running = await CreateLauncher(runner).LaunchAsync(message, CancellationToken.None);

            Assert.Same(engine, browsers.Engine);
            // 125 is the zoom that GetZoomScale returns for every app. Seeing it on the app
            // properties shows that the zoom was read from settings.
            Assert.Equal(("Portal", "https://portal.test/", true, 125, ScrollBarMode.Hidden), (browsers.App.AppKey, browsers.App.Url, browsers.App.NeedAuthentication, browsers.App.ZoomScale, browsers.App.ScrollBarMode));
            Assert.Equal(LaunchReferrer.Search, browsers.LaunchContext.Referrer);
            // The window title is the app's name, Portal.
            Assert.Equal(("Portal", 800, 600), (browsers.Window.Title, browsers.Window.Width, browsers.Window.Height));
            Assert.True(_repository.TryGetApplicationRunningState("Portal", out var state));
            Assert.Same(running, Assert.Single(state.Instances));

            // Among these test classes, only WebBrowsers.ForceClose raises a Closed event, so the
            // close can only complete through that path.
            await running.CloseApplication(AppClosingReason.No);
            await Eventually(() => !_repository.TryGetApplicationRunningState("Portal", out _));
            Assert.Equal("closed Portal 0", _events.Log[_events.Log.Count - 1]);
        }

        [Fact]
        public async Task A_workspace_entry_point_opens_when_mission_control_reports_it_launched()
        {
            // Mission control records the launch request and keeps the instance it answered with.
            var missionControl = new MissionControl();
            var service = CreateDesktopShellService(missionControl);
            var message = CreateEntryPointMessage();

            // The launch state is stored on the message before Run starts, because the runner is
            // given only the message.
            message.LaunchState = await service.BeginLaunchEntryPoint(message);
            // Run is started without awaiting, so the test can complete the launch from outside.
            var run = new DesktopShellAppRunner().Run(message, new Progress<IProgressStatus>(), CancellationToken.None, new PerfMonitor());

            // The request carries the entry point key and uses the message's app instance id as
            // its launch id.
            Assert.Equal("Blotter", missionControl.Request.EntryPoint.EntryPointId);
            Assert.Equal(message.AppInstanceId, missionControl.Request.LaunchId);
            // The runner marks the launch prepared and then keeps waiting; until mission control
            // reports back, the task stays pending.
            await Eventually(() => message.IsLaunchPrepared);
            Assert.False(run.IsCompleted);

            // Reporting the same instance mission control returned completes the waiting run with
            // a desktop shell running application.
            service.OnEntryPointLaunched(missionControl.Instance);
            var running = await WithTimeout(run);

            Assert.IsType<DesktopShellRunningApplication>(running);
            Assert.Same(message, running.LaunchMessage);
        }

        [Fact]
        public async Task A_workspace_entry_point_that_mission_control_fails_fails_the_launch()
        {
            var missionControl = new MissionControl();
            var service = CreateDesktopShellService(missionControl);
            var message = CreateEntryPointMessage();
            message.LaunchState = await service.BeginLaunchEntryPoint(message);
            var run = new DesktopShellAppRunner().Run(message, new Progress<IProgressStatus>(), CancellationToken.None, new PerfMonitor());

            // A failure report for the same instance faults the run. The reason text is not
            // checked.
            service.OnEntryPointLaunchFailed(new DesktopShellEntryPointLaunchFailedEventDto(missionControl.Instance, "bundle crashed"));

            await Assert.ThrowsAsync<InvalidOperationException>(() => WithTimeout(run));
        }

        [Fact]
        public async Task Nothing_is_launched_once_the_toolbar_is_shutting_down()
        {
            // Once shutdown has started, LaunchAsync throws AppLaunchCancelledException without
            // reaching the runner or the event listener.
            _context.TryStartShutdown();
            var message = new WebLaunchMessage(CreateApp<ExeApp>(AppType.Web, "Portal", "https://portal.test/"), new LaunchParameters(LaunchReferrer.Search));

            await Assert.ThrowsAsync<AppLaunchCancelledException>(() => CreateLauncher().LaunchAsync(message, CancellationToken.None));

            Assert.Null(_webRunner.Launched);
            Assert.Empty(_events.Log);
        }

        [Fact]
        public async Task A_failed_launch_step_cancels_the_launch_with_its_reason_before_the_runner()
        {
            // This step cancels every launch with its reason before any runner is chosen.
            _steps.Add(new FailingStep("terms not accepted"));
            var message = new WebLaunchMessage(CreateApp<ExeApp>(AppType.Web, "Portal", "https://portal.test/"), new LaunchParameters(LaunchReferrer.Search));

            var error = await Assert.ThrowsAsync<AppLaunchCancelledException>(() => CreateLauncher().LaunchAsync(message, CancellationToken.None));

            // The step's reason becomes both the exception message and the text of the cancelled
            // log line.
            Assert.Equal("terms not accepted", error.Message);
            Assert.Null(_webRunner.Launched);
            Assert.Equal(new[] { "launching Portal", "cancelled Portal terms not accepted" }, _events.Log);
            // The state leaves the repository in the launch task's continuation, which may run after the await.
            await Eventually(() => !_repository.TryGetApplicationRunningState("Portal", out _));
        }

        private AppLauncher CreateLauncher(IWebApplicationRunner webRunner = null)
        {
            // The package factory gets a real process launcher and file system, with the test's
            // output redirector, so an exe app really runs.
            var packages = new PackageFactory(() => new AppProcessLauncher(), () => new FileSystem(), _context, () => _output, null, new NoOverrides());
            var exeRunner = new ExeApplicationRunner(new OutProcApps(), null, packages, new Visible(), new NoOverrides());
            // The web runner slot uses the runner passed in, or _webRunner when none is given. The
            // exe and desktop shell slots are real runners.
            var runners = new ApplicationRunnerFactory(() => webRunner ?? _webRunner, null, null, () => exeRunner, () => new DesktopShellAppRunner(), null, null, null, null, null);
            // Each running state gets its own AppInstanceLauncher, and all of them share the
            // test's splash, steps, runners and event listener.
            _repository = new RunningApplicationRepository(
                new ApplicationRunningStateFactory(() => new AppInstanceLauncher(new Splash(), new Steps(_steps), runners, _events, null, null)), null);
            // NoDefaultState passes every message through unchanged.
            return new AppLauncher(_repository, _context, new NoDefaultState());
        }

        private static DesktopShellLaunchService CreateDesktopShellService(MissionControl missionControl)
        {
            // Each test builds its own service and repository, so launches pending in one test
            // never meet reports from another.
            var repository = new DesktopShellAppLaunchRepository(missionControl, new DesktopShellAppLaunchStateFactory(null, null), new TimedTaskFactory());
            return new DesktopShellLaunchService(repository, () => null);
        }

        private static DesktopShellAppLaunchMessage CreateEntryPointMessage()
        {
            // Entry point apps have an empty location. The entry point key Blotter is what mission
            // control receives as EntryPointId.
            var app = CreateApp<DesktopShellApp>(AppType.DesktopShellEntryPoint, "Blotter", "", details =>
            {
                details.DesktopShellBundleAppKey = "Desk";
                details.DesktopShellEntryPointKey = "Blotter";
            });
            // The message carries version 1.0.0 and the RestoreLayout referrer.
            return new DesktopShellAppLaunchMessage(app, "1.0.0", new LaunchParameters(LaunchReferrer.RestoreLayout));
        }

        /// <summary>
        /// Builds an app of type T with app id 7 and the key used as name and display name. Its one
        /// location is named Default and points at the given address. The more action runs after
        /// these values, so it can override them. WebApp takes its browser technology separately;
        /// any other T is built by reflection and must have a constructor taking the details and
        /// directories.
        /// </summary>
        internal static T CreateApp<T>(AppType type, string key, string location, Action<AppDetails> more = null)
        {
            var details = new AppDetails
            {
                AppId = 7,
                AppType = type,
                AppKey = key,
                Name = key,
                DisplayName = key,
                AllowLaunch = true,
                DefaultLocationName = "Default",
                Locations = new[] { new AppLocation("Default", location, 0) },
                PackageLocations = new PackageLocation[0],
                Attributes = new List<AppAttribute>(),
            };
            more?.Invoke(details);
            // Directories are resolved from the assembly that holds ToolbarDirectoriesProvider,
            // not from the test runner's entry assembly.
            var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            var directories = new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly);
            return typeof(T) == typeof(WebApp)
                ? (T)(object)new WebApp(details, directories, details.BrowserTechnology, null)
                : (T)Activator.CreateInstance(typeof(T), details, directories);
        }

        // The running state raises its changes on its own queue, so the repository hears of a close
        // shortly after it.
        private static async Task Eventually(Func<bool> condition)
        {
            // Polls every 20 ms. Once Wait has passed, the assertion fails, so a condition that
            // never holds ends the test after about 20 seconds instead of hanging.
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(stopwatch.Elapsed < Wait, "The condition did not hold in time");
                await Task.Delay(20);
            }
        }

        private static async Task<T> WithTimeout<T>(Task<T> task)
        {
            // WhenAny returns whichever task finishes first; if that is the delay, the assertion
            // fails. Otherwise awaiting the task again gives its result or rethrows its exception.
            // For a faulted run, WhenAny returns the run, the check passes, and the await rethrows
            // InvalidOperationException.
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(Wait)));
            return await task;
        }

        /// <summary>
        /// A web launch message built directly from an app and parameters, so the tests can set
        /// WebAppDetails themselves.
        /// </summary>
        private sealed class WebLaunchMessage : LaunchMessage, IWebAppLaunchMessage
        {
            public WebLaunchMessage(IToolbarApp app, LaunchParameters parameters) : base(app, parameters)
            {
            }

            public IWebAppLaunchDetails WebAppDetails { get; set; }
            /// <summary>
            /// With no WebApp and no multi-config, the runner works only from the launch details
            /// set on the message.
            /// </summary>
            public bool IsMultiConfigApp => false;
            public IWebApp WebApp => null;

            public override void Accept(ILaunchMessageVisitor visitor)
            {
                // Accept gives the visitor this object as a web message; the second test shows
                // that such messages reach the web runner.
                visitor.Visit(this);
            }
        }

        private sealed class WebRunner : IWebApplicationRunner
        {
            public ILaunchMessage Launched;
            public readonly BrowserProcess Browser = new BrowserProcess();

            /// <summary>
            /// Records the message and runs it over the shared browser process. Calling
            /// Browser.Exit later ends the returned application.
            /// </summary>
            public Task<IRunningApplication> Run(ILaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken, IPerformanceMonitor perfMonitor)
            {
                Launched = launchMessage;
                return Task.FromResult<IRunningApplication>(new OutProcRunningApplication(Browser, launchMessage));
            }
        }

        // The engine host, the browser it opens and the toolbar window that holds it (WPF in the
        // toolbar) are the test's.
        private sealed class WebBrowsers : IWebBrowserHostCache, IWebBrowserAppFactory, IWebBrowserAppSettingProvider, IWebBrowserWindowFactory, IWebBrowserWindow
        {
            /// <summary>
            /// These fields hold the last values the runner passed in, for the test to inspect.
            /// </summary>
            public BrowserEngineDescriptor Engine;
            public WebBrowserAppProperties App;
            public AppLaunchContext LaunchContext;
            public WebBrowserWindowProperties Window;
            private readonly BrowserApp _browserApp = new BrowserApp();
            /// <summary>
            /// Raised only by ForceClose.
            /// </summary>
            public event Action Closed = delegate { };

            public Task<IWebBrowserHost> GetHost(BrowserEngineDescriptor browserEngineDescriptor, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
            {
                Engine = browserEngineDescriptor;
                // No real host is made; Create receives whatever host GetHost returned, here null.
                return Task.FromResult<IWebBrowserHost>(null);
            }

            public IWebBrowserHost GetBrowserHostByBrowserId(int browserId) => null;

            public Task<IWebBrowserApp> Create(WebBrowserAppProperties properties, IWebBrowserHost host, AppLaunchContext launchContext = null, IProgress<IProgressStatus> progress = null, IPerformanceMonitor perfMonitor = null, CancellationToken cancellationToken = default)
            {
                App = properties;
                LaunchContext = launchContext;
                return Task.FromResult<IWebBrowserApp>(_browserApp);
            }

            /// <summary>
            /// Every app gets zoom 125, and SetZoomScale stores nothing.
            /// </summary>
            public Task<int> GetZoomScale(string appKey) => Task.FromResult(125);
            public Task SetZoomScale(string appKey, int zoomScale) => Task.CompletedTask;

            public Task<IWebBrowserWindow> Create(IWebBrowserApp webBrowserApp, WebBrowserWindowProperties properties, CancellationToken cancellationToken)
            {
                Window = properties;
                // The window factory returns this object itself, so the window's calls land here
                // too.
                return Task.FromResult<IWebBrowserWindow>(this);
            }

            public void BringToFront() { }
            public void OnSessionExpired() { }
            public void OnSessionRestoring() { }
            public Task<WebBrowserDialogResultStatus> ShowOwnedDialog(WebBrowserDialogDescriptorDto dialogDescriptor) => Task.FromResult(default(WebBrowserDialogResultStatus));

            public Task ForceClose()
            {
                // Closed is raised before the returned task completes.
                Closed();
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Every event starts with an empty handler, so it can be raised without a null check. The
        /// properties report fixed ids, with process id 4242.
        /// </summary>
        private sealed class BrowserApp : IWebBrowserApp
        {
            public event Action<WebBrowserWindowAction> WindowActionRequested = delegate { };
            public event Action<string> TitleChanged = delegate { };
            public event Action<BrowserSize> SizeChanged = delegate { };
            public event Action Closed = delegate { };
            public event Action<WebBrowserLoadStatusChangedDto> LoadStatusChanged = delegate { };
            public event Action<WebBrowserWindowFlashingDescriptorDto> WindowFlashingChanged = delegate { };
            public event Action<IntPtr> BrowserWindowChanged = delegate { };
            public event Action<BrowserBadgeDto> BadgeChanged = delegate { };
            public event Func<BrowserBadgeDto> BadgeRequested = () => null;
            public event Action<TabStatusColor> TabStatusColorChanged = delegate { };
            public string AppKey => "Portal";
            public int BrowserAppId => 1;
            public IntPtr BrowserHwnd => IntPtr.Zero;
            public int? BrowserId => 1;
            public int? ProcessId => 4242;
            public string BrowserHostAddress => null;
            public Task ForceClose() => Task.CompletedTask;
            public Task Close() => Task.CompletedTask;
            public Task Reauthenticate() => Task.CompletedTask;
            public void Refresh() { }
            public void ChangeQueryString(string queryString) { }
            public void SetDialogHandler(IWebBrowserDialogHandler handler) { }
            public void SetMenuHandler(IWebBrowserApplicationMenuHandler handler) { }
            public void SetLayoutHandler(IWebBrowserLayoutHandler handler) { }
            public Task OnSessionExpired() => Task.CompletedTask;
            public Task OnSessionRestored() => Task.CompletedTask;
            public Task ReloadApp() => Task.CompletedTask;
        }

        private sealed class BrowserProcess : IProcess
        {
            /// <summary>
            /// Null until Exit is called, so reading ExitCode before then throws
            /// InvalidOperationException from Nullable.Value.
            /// </summary>
            private int? _exitCode;
            public event EventHandler Exited = delegate { };
            public IntPtr Handle => IntPtr.Zero;
            public ProcessThreadCollection Threads => null;
            public IntPtr MainWindowHandle => IntPtr.Zero;
            public bool HasExited => _exitCode.HasValue;
            public int ExitCode => _exitCode.Value;
            public int Id => 4242;
            public string ProcessName => "browser";
            public string ExecutablePath => "browser";
            /// <summary>
            /// Kill counts as an exit with code -1.
            /// </summary>
            public void Kill() => Exit(-1);
            public bool WaitForInputIdle(int timeoutMs) => true;
            public Task<int> WaitForExit() => Task.FromResult(ExitCode);
            public void Dispose() { }

            /// <summary>
            /// The code is stored before Exited is raised, so handlers that read HasExited and
            /// ExitCode see the exit.
            /// </summary>
            public void Exit(int exitCode)
            {
                _exitCode = exitCode;
                Exited(this, EventArgs.Empty);
            }
        }

        private sealed class MissionControl : IMissionControlForToolbar
        {
            public DesktopShellEntryPointLaunchRequestDto Request;
            public DesktopShellApplicationEntryPointInstanceDto Instance;

            /// <summary>
            /// Records the request and answers with an instance built from its application id,
            /// entry point id and launch id, under bundle instance desk-1. The instance is kept so
            /// the test can report it back.
            /// </summary>
            public Task<DesktopShellApplicationEntryPointInstanceDto> StartEntryPointLaunch(DesktopShellEntryPointLaunchRequestDto launchRequest)
            {
                Request = launchRequest;
                Instance = new DesktopShellApplicationEntryPointInstanceDto(
                    new DesktopShellApplicationInstanceDto(launchRequest.EntryPoint.ApplicationId, "desk-1"),
                    new DesktopShellEntryPointInstanceDto(launchRequest.EntryPoint.EntryPointId, launchRequest.LaunchId));
                return Task.FromResult(Instance);
            }

            public void OnBundleInstanceClosed(DesktopShellApplicationInstanceDto bundleInstanceDto) { }
            public Task SaveLayout() => Task.CompletedTask;
            public Task Shutdown() => Task.CompletedTask;
            public Task OnClientClicked(BrariVan.Toolbar.Foundation.Native.NativeWindowsMessage eventData) => Task.CompletedTask;
        }

        /// <summary>
        /// Adds one line per event, in the forms "launching Key", "closed Key code" and "cancelled
        /// Key reason". The close may arrive on another thread, which is why tests poll Log.Count.
        /// </summary>
        private sealed class LaunchEvents : IAppLaunchEventListener
        {
            public readonly List<string> Log = new List<string>();
            public void ReportLaunching(ILaunchMessage launchMessage) => Log.Add("launching " + launchMessage.AppKey);
            public void ReportLaunched(ILaunchMessage launchMessage, IRunningApplication runningApplication) => Log.Add("launched " + launchMessage.AppKey);
            public void ReportLaunchCancelled(ILaunchMessage launchMessage, string exMessage) => Log.Add("cancelled " + launchMessage.AppKey + " " + exMessage);
            public void ReportLaunchFailed(ILaunchMessage launchMessage, Exception exception) => Log.Add("failed " + launchMessage.AppKey);
            public void ReportClosed(ILaunchMessage launchMessage, int exitCode, AppClosingReason reason) => Log.Add("closed " + launchMessage.AppKey + " " + exitCode);
        }

        /// <summary>
        /// The splash reports nothing and hands back itself as the tracker.
        /// </summary>
        private sealed class Splash : ISplashScreenProgressTrackerFactory, ISplashScreenProgressTracker
        {
            public IWindowContextReference WindowContext => null;
            public Task<ISplashScreenProgressTracker> StartProgressReporting(ILaunchMessage launchMessage) => Task.FromResult<ISplashScreenProgressTracker>(this);
            /// <summary>
            /// Pausing for user input returns this object, whose Dispose does nothing.
            /// </summary>
            public IDisposable PauseForUserInput(string notificationText, string hintButtonText, Action hintButtonAction) => this;
            public void Report(IProgressStatus value) { }
            public void Dispose() { }
        }

        /// <summary>
        /// The same provider serves every message.
        /// </summary>
        private sealed class Steps : ILaunchStepProviderFactory, ILaunchStepProvider
        {
            private readonly List<ILaunchStep> _steps;
            public Steps(List<ILaunchStep> steps) => _steps = steps;
            public ILaunchStepProvider Create(ILaunchMessage launchMessage) => this;
            /// <summary>
            /// This returns the live list, so steps added to it after CreateLauncher still run.
            /// </summary>
            public IEnumerable<ILaunchStep> LaunchSteps() => _steps;
        }

        private sealed class FailingStep : ILaunchStep
        {
            private readonly string _reason;
            public FailingStep(string reason) => _reason = reason;

            /// <summary>
            /// Always cancels with the reason it was given.
            /// </summary>
            public Task<StepResult> Perform(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState, ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken)
                => Task.FromResult(StepResult.Cancelled(_reason));
        }

        private sealed class NoDefaultState : IDefaultAppStateService
        {
            /// <summary>
            /// Messages are returned as they are, so no saved window state changes a launch.
            /// </summary>
            public Task<ILaunchMessage> ApplyDefaultStateIfRequired(ILaunchMessage message) => Task.FromResult(message);
            public Task SaveDefaultWindowState(string appKey, AppWindowStatePreferences appWindowState) => Task.CompletedTask;
        }

        private sealed class OutputRedirector : IStandardOutputRedirector
        {
            public readonly TaskCompletionSource<string> Output = new TaskCompletionSource<string>();

            public void RedirectStandardOutputToLogFile(string appKey, StreamReader output, StreamReader error)
            {
                // Reads all of standard output on a background task, which completes when the
                // process closes the stream.
                Task.Run(async () => Output.TrySetResult(await output.ReadToEndAsync()));
            }
        }

        private sealed class OutProcApps : IOutProcRunningApplicationFactory
        {
            /// <summary>
            /// Every process, real or the browser one, becomes an OutProcRunningApplication that
            /// ends when the process exits.
            /// </summary>
            public IRunningApplication Create(IProcess process, ILaunchMessage launchMessage) => new OutProcRunningApplication(process, launchMessage);
        }

        private sealed class Visible : IProcessVisibilityDetector
        {
            /// <summary>
            /// Every process counts as visible at once, so an exe launch does not wait for a
            /// window.
            /// </summary>
            public Task WaitForAppVisible(IProcess process) => Task.CompletedTask;
        }

        private sealed class NoOverrides : IAppsLocationOverrideService
        {
            /// <summary>
            /// No app has a location override, so apps launch from their own Default location.
            /// </summary>
            public AppLocationOverrideDto GetOverride(string appKey) => null;
        }
    }
}
