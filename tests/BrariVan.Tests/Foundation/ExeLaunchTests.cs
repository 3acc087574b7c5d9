/*
 * Runs the exe launch path in memory. Each test builds an ExeApp whose single Default location
 * holds a command line, makes its launch message with the exe message factory, and runs
 * ExeApplicationRunner against recording fakes. The package factory hands out one
 * RecordingPackage, so assertions read what the runner passed to Create and StartAsync. Setting
 * Failure makes StartAsync throw. Only the installed-check test uses the real file system, in a
 * fresh temporary directory it deletes afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.E2ESupport;
using BrariVan.Toolbar.Foundation.Model.Packages.InstalledPackages;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Processes;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    // An exe app from the apps service's details, its launch message from the exe message factory,
    // and the exe runner that starts it through an installed package. The package, the process and
    // the window watcher are the test's: no process is started.
    public class ExeLaunchTests
    {
        /// <summary>
        /// A new test class instance per test means Failure and Override changes made in one test
        /// stay within that test. Every runner the test creates sees them.
        /// </summary>
        private readonly RecordingPackageFactory _packages = new RecordingPackageFactory();
        private readonly Overrides _overrides = new Overrides();

        [Fact]
        public async Task The_exe_starts_from_its_location_command_line_in_its_own_directory()
        {
            // The quoted path becomes the entry point, and its directory becomes the installation
            // directory. The text after the closing quote becomes the parameters.
            var message = CreateMessage("\"/opt/notes/notes.exe\" --mode quick");

            // The cast at 461 holds because the RunningApps fake always returns a
            // ClosedApplicationInstance.
            var running = await CreateRunner().Run(message, new Progress<IProgressStatus>(), CancellationToken.None, new PerfMonitor());

            Assert.Equal("Notes", _packages.AppKey);
            Assert.Equal("/opt/notes", _packages.InstallationDirectory);
            Assert.Equal("/opt/notes/notes.exe", _packages.Package.EntryPoint);
            Assert.Equal("--mode quick", _packages.Package.Parameters);
            Assert.Same(message, ((ClosedApplicationInstance)running).LaunchMessage);
        }

        [Fact]
        public async Task An_overridden_command_line_replaces_the_location_arguments()
        {
            // An override with HasCmdLine set replaces "--mode quick" with "--e2e". The fake
            // returns it for any app key.
            _overrides.Override = new AppLocationOverrideDto { AppKey = "Notes", HasCmdLine = true, AppCmdLine = "--e2e" };

            await CreateRunner().Run(CreateMessage("\"/opt/notes/notes.exe\" --mode quick"), new Progress<IProgressStatus>(), CancellationToken.None, new PerfMonitor());

            Assert.Equal("--e2e", _packages.Package.Parameters);
        }

        [Fact]
        public async Task A_process_that_ends_while_launching_gives_a_closed_instance_and_a_start_failure_a_recommendation()
        {
            // A process that closes during launch gives back an instance with no process id
            // instead of an exception.
            _packages.Package.Failure = new ProcessClosedWhileLaunchingException(3);
            var closed = await CreateRunner().Run(CreateMessage("/opt/notes/notes.exe"), new Progress<IProgressStatus>(), CancellationToken.None, new PerfMonitor());
            Assert.Null(closed.ProcessId);

            // Any other start failure, here an IOException, comes out as
            // AppLaunchFailWithRecommendationException.
            _packages.Package.Failure = new IOException("no such file");
            await Assert.ThrowsAsync<AppLaunchFailWithRecommendationException>(() =>
                CreateRunner().Run(CreateMessage("/opt/notes/notes.exe"), new Progress<IProgressStatus>(), CancellationToken.None, new PerfMonitor()));
        }

        [Fact]
        public void An_exe_counts_as_installed_only_when_its_executable_is_there()
        {
            // A random directory name means the executable cannot exist before the test creates
            // it.
            var directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var executable = Path.Combine(directory, "notes.exe");
            var app = CreateApp("\"" + executable + "\" --mode quick");
            var checker = new ExeAppInstalledChecker(new FileSystem());

            Assert.False(checker.IsAppInstalled(app));
            Directory.CreateDirectory(directory);
            File.WriteAllText(executable, "");
            try
            {
                Assert.True(checker.IsAppInstalled(app));
                Assert.True(checker.IsAppInstalled(CreateApp("file:///missing/notes.exe")));
            }
            finally
            {
                // Runs in finally, so the directory is removed even when an assertion fails.
                Directory.Delete(directory, true);
            }
        }

        private ExeApplicationRunner CreateRunner()
        {
            return new ExeApplicationRunner(new RunningApps(), null, _packages, new Visibility(), _overrides);
        }

        private static IExeAppLaunchMessage CreateMessage(string commandLine)
        {
            // The message is made with the MyApps referrer.
            return new ExeAppLaunchMessageFactory().Create(CreateApp(commandLine), new LaunchParameters(LaunchReferrer.MyApps));
        }

        private static ExeApp CreateApp(string commandLine)
        {
            // The one Default location carries the command line under test, and there are no
            // package locations.
            var details = new AppDetails
            {
                AppId = 7,
                AppType = AppType.Exe,
                AppKey = "Notes",
                Name = "Notes",
                DisplayName = "Notes",
                AllowLaunch = true,
                DefaultLocationName = "Default",
                Locations = new[] { new AppLocation("Default", commandLine, 0) },
                PackageLocations = new PackageLocation[0],
                Attributes = new List<AppAttribute>(),
            };
            var entryAssembly = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            return new ExeApp(details, new ToolbarDirectoriesProvider(new PathService(entryAssembly), entryAssembly));
        }

        private sealed class RecordingPackageFactory : IPackageFactory
        {
            public readonly RecordingPackage Package = new RecordingPackage();
            public string AppKey;
            public string InstallationDirectory;

            /// <summary>
            /// Records the app key and installation directory. Location name and version are
            /// ignored, and the same package is always returned.
            /// </summary>
            public IPackage Create(string appKey, string locationName, string version, string installationDirectory = null)
            {
                AppKey = appKey;
                InstallationDirectory = installationDirectory;
                return Package;
            }
        }

        private sealed class RecordingPackage : IPackage
        {
            public Exception Failure;
            public string EntryPoint;
            public string Parameters;

            public string AppKey => "Notes";
            public string LocationName => "Default";
            public string Version => "1.0.0";
            public string InstallationDirectory => "/opt/notes";

            public Task<IProcess> StartAsync(string entryPoint, string parameters = null, string workingDir = null,
                IEnumerable<KeyValuePair<string, string>> environmentVariables = null, string standardInput = null,
                bool runUnderToolbarJobObject = false, Action<StreamReader, StreamReader> standardOutputAction = null, bool createNoWindow = false)
            {
                // Entry point and parameters are recorded before any throw, so a failing start
                // still shows what was asked for.
                EntryPoint = entryPoint;
                Parameters = parameters;
                if (Failure != null)
                {
                    throw Failure;
                }

                // Each successful start gets a new StartedProcess.
                return Task.FromResult<IProcess>(new StartedProcess());
            }

            public bool IsInstalled() => true;

            public void Uninstall()
            {
            }
        }

        private sealed class StartedProcess : IProcess
        {
            /// <summary>
            /// Exited ignores subscribers, so it never fires.
            /// </summary>
            public event EventHandler Exited { add { } remove { } }
            public IntPtr Handle => IntPtr.Zero;
            public ProcessThreadCollection Threads => null;
            public IntPtr MainWindowHandle => IntPtr.Zero;
            public bool HasExited => false;
            public int ExitCode => 0;
            public int Id => 42;
            public string ProcessName => "notes";
            public string ExecutablePath => "/opt/notes/notes.exe";
            public void Kill() { }
            public bool WaitForInputIdle(int timeoutMs) => true;
            /// <summary>
            /// The TaskCompletionSource is never set, so the process never appears to exit.
            /// </summary>
            public Task<int> WaitForExit() => new TaskCompletionSource<int>().Task;
            public void Dispose() { }
        }

        private sealed class RunningApps : IOutProcRunningApplicationFactory
        {
            /// <summary>
            /// Whatever process is passed, the result is a closed instance carrying the launch
            /// message and a null first argument.
            /// </summary>
            public IRunningApplication Create(IProcess process, ILaunchMessage launchMessage) => new ClosedApplicationInstance(null, launchMessage);
        }

        private sealed class Visibility : IProcessVisibilityDetector
        {
            /// <summary>
            /// Completes at once, so Run never waits for a window.
            /// </summary>
            public Task WaitForAppVisible(IProcess process) => Task.CompletedTask;
        }

        private sealed class Overrides : IAppsLocationOverrideService
        {
            public AppLocationOverrideDto Override;

            /// <summary>
            /// The same override is returned for every app key. Its default of null means no
            /// override.
            /// </summary>
            public AppLocationOverrideDto GetOverride(string appKey) => Override;
        }
    }
}
