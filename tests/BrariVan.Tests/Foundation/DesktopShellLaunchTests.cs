/*
 * Tests three parts, each against small hand-written fakes that record what they receive: the
 * desktop shell bundle repository, the multi-process host launcher and the legacy proxy parameter
 * appender. Each test reads the fakes' recorded state after awaiting. The fake launcher returns a
 * Bundle after a short delay, so two overlapping requests can be seen sharing one launch.
 * Bundle.Exit raises ApplicationClosed, which is how a test plays out a bundle exiting.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.CommandLine;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Proxy;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Progress;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using GarlaTro.Magneto.MissionControl.Contracts;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    // Mission control asks the toolbar for a desktop shell bundle instance; the bundle repository
    // makes its launch message through the launch message factory and hands it to the app
    // launcher, keeping the running instance until it exits. The app launcher, the bundle process
    // and mission control are the test's.
    public class DesktopShellLaunchTests
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test starts with an empty
        /// launcher, mission control and context.
        /// </summary>
        private readonly Launcher _launcher = new Launcher();
        private readonly MissionControl _missionControl = new MissionControl();
        private readonly ToolbarContext _context = new ToolbarContext();

        [Fact]
        public async Task A_bundle_instance_starts_once_as_its_ambassador_and_its_exit_is_reported_to_mission_control()
        {
            var repository = CreateRepository();
            var instance = new DesktopShellApplicationInstanceDto("Desk", "desk-1");

            var first = repository.GetOrStartInstance(instance, new InlineProgress<IProgressStatus>(_ => { }), CancellationToken.None);
            // The second request starts while the first is still inside the launcher's 50 ms
            // delay. Getting the same instance from both, with one recorded message, shows that
            // overlapping requests share a launch.
            var second = repository.GetOrStartInstance(instance, new InlineProgress<IProgressStatus>(_ => { }), CancellationToken.None);
            var running = await first;

            Assert.Same(running, await second);
            var message = Assert.Single(_launcher.Messages);
            // The app key comes from the instance's first argument. The instance id travels under
            // the ambassador parameter name, and the launch is marked as AutoLaunch.
            Assert.Equal(("Desk", "desk-1", LaunchReferrer.AutoLaunch), (message.AppKey, message.Parameters[DesktopShellBundleRepository.AmbassadorInstanceParamName], message.Referer));

            ((Bundle)running).Exit();

            // Raising ApplicationClosed makes the repository report the same DTO it was given to
            // mission control.
            Assert.Same(instance, Assert.Single(_missionControl.Closed));
            // After the exit the repository no longer holds the instance, so asking again starts a
            // second launch.
            await repository.GetOrStartInstance(instance, new InlineProgress<IProgressStatus>(_ => { }), CancellationToken.None);
            Assert.Equal(2, _launcher.Messages.Count);
        }

        [Fact]
        public async Task Closing_an_instance_the_toolbar_does_not_run_still_tells_mission_control_it_closed()
        {
            var repository = CreateRepository();
            var instance = new DesktopShellApplicationInstanceDto("Desk", "desk-9");

            // The repository never ran "desk-9", yet closing it still reaches mission control and
            // launches nothing.
            await repository.CloseInstance(instance);

            Assert.Same(instance, Assert.Single(_missionControl.Closed));
            Assert.Empty(_launcher.Messages);
        }

        [Fact]
        public async Task The_multi_process_host_starts_with_the_toolbar_parameters_and_never_as_an_ambassador()
        {
            var parameters = new Parameters();
            var processes = new Processes();
            var directories = CreateDirectories();
            // Workspaces set to true makes AreWorkspacesEnabled return true. The launcher then
            // passes "magneto.enableWorkspaces" in the process arguments.
            var launcher = new MultiProcessHostProcessLauncher(parameters, directories, processes, new Settings { Workspaces = true });

            await launcher.Run();

            // The launcher asks the parameters provider for the "MPHOST" app as a .NET app. The
            // fake records both values.
            Assert.Equal(("MPHOST", AppType.DotNet), (parameters.AppKey, parameters.AppType));
            // The host is started from the path the directories provider gives, not from any app
            // location.
            Assert.Equal(directories.MultiProcessHostFilePath, processes.Path);
            Assert.Contains("magneto.enableWorkspaces", processes.Arguments);

            // CreateLaunchParameters copies Given on each call, so this added entry appears on the
            // next Run. A parameter naming an ambassador instance makes Run throw
            // InvalidOperationException.
            parameters.Given["ambassadorInstanceId"] = "desk-1";
            await Assert.ThrowsAsync<InvalidOperationException>(() => launcher.Run());
        }

        [Fact]
        public void Legacy_proxy_parameters_give_host_and_port_for_both_schemes_and_refuse_an_unknown_type()
        {
            var location = new Uri("https://toolbar.test/");
            // The resolver returns the same proxy for any address, so both schemes get
            // "proxy.test" and port 3128.
            var appender = new LegacyProxyParametersAppender(new Resolver(new Uri("http://proxy.test:3128/")));
            var systemForJava = new Dictionary<string, string>();
            var systemForExe = new Dictionary<string, string>();

            // For a Java app with the system proxy, the appender adds the autodetect flag plus
            // host and port for both http and https.
            appender.AppendParameters(ProxySettings.System, AppType.Java, location, systemForJava);
            appender.AppendParameters(ProxySettings.System, AppType.Exe, location, systemForExe);

            Assert.Equal(new Dictionary<string, string>
            {
                { "abprof.proxyAutodetect", "true" },
                { "http.proxyHost", "proxy.test" }, { "http.proxyPort", "3128" },
                { "https.proxyHost", "proxy.test" }, { "https.proxyPort", "3128" },
            }, systemForJava);
            // An exe app does not get the autodetect flag.
            Assert.False(systemForExe.ContainsKey("abprof.proxyAutodetect"));
            // A cast ProxySettingsType that the appender does not handle makes it throw
            // NotSupportedException rather than add nothing.
            Assert.Throws<NotSupportedException>(() => appender.AppendParameters(new ProxySettings((ProxySettingsType)7, null), AppType.Java, location, new Dictionary<string, string>()));
        }

        private DesktopShellBundleRepository CreateRepository()
        {
            // Apart from the .NET message factory every argument is null, so the bundle launches
            // in these tests work with that factory alone.
            var messages = new LaunchMessageFactory(null, new DotNetAppLaunchMessageFactory(), null, null, null, null, null, null, null);
            // Passing lambdas that return the test's fields means the repository uses the very
            // launcher and mission control the assertions read.
            return new DesktopShellBundleRepository(() => _launcher, () => _missionControl, messages, new Bundles(), _context);
        }

        private static ToolbarDirectoriesProvider CreateDirectories()
        {
            var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            // Directories are rooted at the assembly of ToolbarDirectoriesProvider. They give the
            // host path checked at 246 and the bundle apps built at 305.
            return new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly);
        }

        private sealed class Bundles : IDesktopShellAppsCache
        {
            public event Action Updated = delegate { };

            public IDesktopShellBundleApp GetBundleForApp(string appKey)
            {
                // Any app key gives a launchable bundle app with one Default location, an empty
                // command line and no package locations.
                var details = new AppDetails
                {
                    AppId = 3,
                    AppType = AppType.DesktopShellBundle,
                    AppKey = appKey,
                    Name = appKey,
                    DisplayName = appKey,
                    AllowLaunch = true,
                    DefaultLocationName = "Default",
                    Locations = new[] { new AppLocation("Default", "", 0) },
                    PackageLocations = new PackageLocation[0],
                    Attributes = new List<AppAttribute>(),
                };
                // A new bundle app and directories provider are made on every call.
                return new DesktopShellBundleApp(details, CreateDirectories());
            }

            /// <summary>
            /// The other cache members return null or empty arrays, and Updated never fires.
            /// </summary>
            public IDesktopShellApp GetEntryPointApp(string entryPointId, string appKey) => null;
            public IDesktopShellBundleApp[] GetBundleApps() => new IDesktopShellBundleApp[0];
            public ILaunchable[] GetRelatedApplications(IDesktopShellApp app) => new ILaunchable[0];
        }

        private sealed class Launcher : IAppLauncher
        {
            /// <summary>
            /// LaunchAsync adds under a lock on this list, since overlapping launches may reach it
            /// together.
            /// </summary>
            public readonly List<ILaunchMessage> Messages = new List<ILaunchMessage>();

            public async Task<IRunningApplication> LaunchAsync(ILaunchMessage launchMessage, CancellationToken cancellationToken = default)
            {
                lock (Messages)
                {
                    Messages.Add(launchMessage);
                }

                // The delay keeps a launch pending long enough for a second request to arrive. A
                // cancelled token ends the delay with a cancellation exception.
                await Task.Delay(50, cancellationToken);
                return new Bundle(launchMessage);
            }
        }

        private sealed class Bundle : IRunningApplication
        {
            public Bundle(ILaunchMessage launchMessage) => LaunchMessage = launchMessage;

            public event Action<IRunningApplication, ApplicationClosedEventArgs> ApplicationClosed = delegate { };
            /// <summary>
            /// The bundle reports a fixed process id but no process object.
            /// </summary>
            public int? ProcessId => 4242;
            public IProcess Process => null;
            public ILaunchMessage LaunchMessage { get; }
            public void BringToFront() { }
            public void TryReload(ILaunchMessage launchMessage) { }

            public Task CloseApplication(AppClosingReason reason)
            {
                // Closing goes through Exit, so a close and an exit reach the repository the same
                // way.
                Exit();
                return Task.CompletedTask;
            }

            /// <summary>
            /// ApplicationClosed starts as an empty delegate, so Exit works with no subscriber. It
            /// reports exit code 0 and the reason No.
            /// </summary>
            public void Exit() => ApplicationClosed(this, new ApplicationClosedEventArgs(0, AppClosingReason.No));
        }

        private sealed class MissionControl : IMissionControlForToolbar
        {
            public readonly List<DesktopShellApplicationInstanceDto> Closed = new List<DesktopShellApplicationInstanceDto>();

            /// <summary>
            /// Closed instances are kept in call order. StartEntryPointLaunch throws
            /// NotSupportedException, so an entry-point launch would fault.
            /// </summary>
            public void OnBundleInstanceClosed(DesktopShellApplicationInstanceDto bundleInstanceDto) => Closed.Add(bundleInstanceDto);
            public Task<DesktopShellApplicationEntryPointInstanceDto> StartEntryPointLaunch(DesktopShellEntryPointLaunchRequestDto launchRequest) => throw new NotSupportedException();
            public Task SaveLayout() => Task.CompletedTask;
            public Task Shutdown() => Task.CompletedTask;
            public Task OnClientClicked(BrariVan.Toolbar.Foundation.Native.NativeWindowsMessage eventData) => Task.CompletedTask;
        }

        private sealed class Parameters : ICommandLineParametersProvider
        {
            /// <summary>
            /// Given starts with only the toolbar app key. Tests may add entries before Run.
            /// </summary>
            public readonly Dictionary<string, string> Given = new Dictionary<string, string> { { "toolbar.appKey", "MPHOST" } };
            public string AppKey;
            public AppType AppType;

            /// <summary>
            /// Records the app key and type. All other arguments are ignored.
            /// </summary>
            public Task<Dictionary<string, string>> CreateLaunchParameters(string appKey, AppType appType, string appInstanceId, string appLocationUrl = null, string logDirectory = null, string userName = null, DateTimeOffset? lastLoginTime = null, string appVersion = null, LaunchReferrer launchReferrer = LaunchReferrer.Toolbar)
            {
                AppKey = appKey;
                AppType = appType;
                // A copy is returned, so changes the launcher makes to its dictionary do not reach
                // Given.
                return Task.FromResult(new Dictionary<string, string>(Given));
            }

            public Task<Dictionary<string, string>> CreateLaunchParameters(ILaunchMessage launchMessage) => throw new NotSupportedException();
            public Task<Dictionary<string, string>> CreateNGLiteLaunchParameters(ILaunchMessage launchMessage, string userName) => throw new NotSupportedException();
        }

        private sealed class Processes : ISubProcessCreator
        {
            public string Path;
            public string Arguments;

            /// <summary>
            /// Records the path and argument string, then returns a null process without starting
            /// anything.
            /// </summary>
            public Task<IProcess> CreateAndWaitForInitialize(string path, string args, IDictionary<string, string> environmentVariables = null)
            {
                Path = path;
                Arguments = args;
                return Task.FromResult<IProcess>(null);
            }

            public Task<IProcess> CreateAndWaitForInitialize(Func<string, Task<IProcess>> processFactory) => throw new NotSupportedException();
        }

        private sealed class Settings : IMagnetoSettingsProvider
        {
            /// <summary>
            /// Feeds AreWorkspacesEnabled. Every other setting is off, null or its default.
            /// </summary>
            public bool Workspaces;
            public string GetMagnetoHostId() => "host";
            public bool GetMagnetoHideRunningWindowsGroup() => false;
            public bool GetIsAutomationEnabled() => false;
            public bool GetIsLegacyAppsDebugEnabled() => false;
            public TimeSpan? GetMagnetoIPCSendTimeout() => null;
            public Task<bool> AreMultiProcessTabsDisabled() => Task.FromResult(false);
            public Task<bool> AreWorkspacesEnabled() => Task.FromResult(Workspaces);
            public Task<bool> IsMagnetismEnabled() => Task.FromResult(false);
            public bool EnableWADKMetadataValidation => false;
            public Task<DockManagerMode> GetDockManagerMode() => Task.FromResult(default(DockManagerMode));
        }

        private sealed class Resolver : ISystemProxyResolver
        {
            private readonly Uri _proxy;
            public Resolver(Uri proxy) => _proxy = proxy;
            /// <summary>
            /// The requested address is ignored.
            /// </summary>
            public Uri ResolveSystemProxy(Uri uri) => _proxy;
        }
    }
}
