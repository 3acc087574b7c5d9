/*
 * Hosts the WPF application: the static constructor times process start-up, tags log4net with the
 * process id, clears Hidden attributes under the install root and points NLog at its log folder
 * before any instance exists. The constructor creates the bootstrapper and logging initializer but
 * stores any exception instead of throwing, so OnStartup can report it. OnStartup then checks, in
 * order, the stored exception, the uninstall argument and whether this is the first instance, and
 * only then hands control to ToolbarBootstrapper.BootstrapAsync. Later launches are forwarded to
 * the bootstrapper, and Shutdown and OnExit flush logging.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.WebApps.UI;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;
using NLog;
using Plexus.Logging.NLog;

namespace BrariVan.Toolbar.UI
{
    public partial class App : InstanceAwareApplication
    {
        private static readonly ILog Log = global::Common.Logging.LogManager.GetLogger<App>();
        /// <summary>
        /// Created by the static constructor, then handed to the bootstrapper exactly once in
        /// OnStartup and set to null there.
        /// </summary>
        private static PerfMonitor _startupPerfMonitor;

        private readonly ICommandLineArguments _commandLineArguments;
        private readonly ToolbarBootstrapper _toolbarBootstrapper;
        private readonly LoggingInitializer _plexusLogging;
        /// <summary>
        /// Set only when the constructor failed; in that case the bootstrapper and logging fields
        /// may still be null.
        /// </summary>
        private readonly Exception _startupException;

        static App()
        {
            // Records the time already spent before this point as the first step, e.g. a process
            // started 1.5 s ago records 1.5 s.
            _startupPerfMonitor = PerfMonitor.RecordInitialStepAndStartTimer("Process and CLR Initialisation", DateTime.Now - Process.GetCurrentProcess().StartTime);
            log4net.GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            UnHideDirectory();
            // The directory is set before ReconfigExistingLoggers so loggers that already exist
            // pick up the new value.
            GlobalDiagnosticsContext.Set("PlexusLogDirectory", GetToolbarLogDirectory());
            NLog.LogManager.ReconfigExistingLoggers();
        }

        public App(ToolbarContext toolbarContext = null, Action<ContainerBuilder> additionalRegistrations = null, Action<IContainer> containerBuiltHook = null, IMigrationsProvider migrationsProvider = null, ApplicationInstanceAwareness awareness = ApplicationInstanceAwareness.Host, ICommandLineArguments commandLineArguments = null)
            : base(awareness)
        {
            // Catching here lets the App object be constructed anyway; the failure is shown to the
            // user by OnStartup.
            try
            {
                var actualToolbarContext = toolbarContext ?? new ToolbarContext();
                _commandLineArguments = commandLineArguments ?? new CommandLineArguments();

                var application = new ApplicationAdapter(this);
                // The adapter is passed twice because the bootstrapper takes it both as
                // IApplication and as IApplicationDebug.
                _toolbarBootstrapper = new ToolbarBootstrapper(additionalRegistrations, containerBuiltHook, migrationsProvider ?? new MigrationsProvider(), _commandLineArguments, application, application, actualToolbarContext);
                _plexusLogging = new LoggingInitializer();
            }
            catch (Exception e)
            {
                _startupException = e;
            }

            AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
            // The bootstrapper may change BringToForeground on the wrapper, so the value is copied
            // back before the base call uses it.
            var nextInstanceStartupEventArgs = new NextInstanceStartupEventArgs(e.Args, e.BringToForeground);
            _toolbarBootstrapper.OnStartupNextInstance(nextInstanceStartupEventArgs);
            e.BringToForeground = nextInstanceStartupEventArgs.BringToForeground;
            base.OnStartupNextInstance(e);
        }

        protected override async void OnStartup(StartupEventArgs e, bool isFirstInstance)
        {
            ThreadContext.CaptureAndNameAsMain();
            base.OnStartup(e, isFirstInstance);

            if (_startupException != null)
            {
                ShowStartupFailureMessage();
                Shutdown(-1);
                return;
            }

            if (_commandLineArguments.Uninstall)
            {
                Log.Info("Shutting down Toolbar because legacy command line argument '/Uninstall' provided");
                Shutdown(0);
                return;
            }

            // After the single-instance check, a later launch exits with code 0; its arguments
            // reach the running instance through OnStartupNextInstance.
            if (isFirstInstance == false)
            {
                Log.Debug("Second instance of toolbar shutting down now.");
                Shutdown(0);
                return;
            }

            _startupPerfMonitor.RecordStep("Single instance check");
            // The local keeps the monitor for the bootstrapper while the static is cleared, so no
            // later path can record into it.
            var lastStepPerfMonitor = _startupPerfMonitor;
            _startupPerfMonitor = null;

            try
            {
                // Fire-and-forget: the permission lookup is logged on the thread pool when it
                // finishes and does not delay bootstrapping.
                TaskHelper.IgnoreAwait(PermissionInformationProvider.GetProcessPermissions()
                    .ContinueWith(
                        descriptorTask => Log.Info($"Process permission descriptor: {descriptorTask.Result}"),
                        TaskScheduler.Default));
                var entryAssembly = typeof(App).Assembly;
                // Any exception that escapes bootstrapping, including a failed container build,
                // ends here with the generic message and exit code -1.
                await _toolbarBootstrapper.BootstrapAsync(lastStepPerfMonitor, entryAssembly);
            }
            catch (Exception)
            {
                ShowStartupFailureMessage();
                Shutdown(-1);
            }
        }

        /// <summary>
        /// Flushes log4net and disposes the NLog initializer before the base shutdown; the null
        /// check covers a failed constructor.
        /// </summary>
        private void Shutdown(int exitCode = 0)
        {
            log4net.LogManager.Shutdown();
            _plexusLogging?.Dispose();
            base.Shutdown(exitCode);
        }

        protected override bool ShouldBringFirstInstanceToFront()
        {
            return true;
        }

        protected override void OnExit(ExitEventArgs e, bool isFirstInstance)
        {
            Log.InfoFormat("OnExit: isFirstInstance={0}", isFirstInstance);
            base.OnExit(e, isFirstInstance);

            // Null-conditional because the constructor may have failed before the bootstrapper
            // existed.
            _toolbarBootstrapper?.Dispose();
            log4net.LogManager.Shutdown();
            _plexusLogging?.Dispose();
        }

        private static void ShowFailureMessage(UserMessageType type)
        {
            var startupErrorMessage = UserMessageService.CreateMessage(type);
            startupErrorMessage.Format();
            // Goes through MessageBoxEx.Show so the display can be replaced by assigning that
            // delegate.
            MessageBoxEx.Show(startupErrorMessage.Message, "Autobahn - Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void ShowStartupFailureMessage()
        {
            ShowFailureMessage(UserMessageType.ErrorOnToolbarStartup);
        }

        private void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            _plexusLogging.Dispose();
        }

        /// <summary>
        /// Clears Hidden on the directory and its files, then recurses only into subdirectories
        /// that are themselves hidden; a visible subdirectory is not descended into. A null or
        /// missing directory is skipped.
        /// </summary>
        private static void UnHideDirectory(DirectoryInfo dir)
        {
            if (dir == null || !dir.Exists)
            {
                return;
            }

            if (dir.Attributes.HasFlag(FileAttributes.Hidden))
            {
                dir.Attributes &= ~FileAttributes.Hidden;
            }

            var files = dir.GetFiles();
            foreach (var file in files)
            {
                if (file.Attributes.HasFlag(FileAttributes.Hidden))
                {
                    file.Attributes &= ~FileAttributes.Hidden;
                }
            }

            var directories = dir.GetDirectories();
            foreach (var directory in directories)
            {
                if (directory.Attributes.HasFlag(FileAttributes.Hidden))
                {
                    UnHideDirectory(directory);
                }
            }
        }

        private static void UnHideDirectory()
        {
            try
            {
                string currentAssemblyPath = Assembly.GetExecutingAssembly().Location;
                // Two levels up from the assembly file, e.g. C:\X\bin\App.exe gives C:\X.
                DirectoryInfo xt1ClientDir = new DirectoryInfo(Path.GetDirectoryName(Path.GetDirectoryName(currentAssemblyPath)));
                UnHideDirectory(xt1ClientDir);
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so the static constructor still goes on to
                // configure logging.
                Log.Error("Unable to unhide subdirectories of Autobah", e);
            }
        }

        private static string GetToolbarLogDirectory()
        {
            try
            {
                string currentAssemblyPath = Assembly.GetExecutingAssembly().Location;
                var topLevelParentPath = Path.GetDirectoryName(Path.GetDirectoryName(currentAssemblyPath));
                // Same root as UnHideDirectory, e.g. C:\X\bin\App.exe gives C:\X\Logs\Toolbar; on
                // failure a relative path is returned instead.
                return Path.Combine(topLevelParentPath, "Logs", "Toolbar");
            }
            catch (Exception e)
            {
                Log.Warn("Failed to get Toolbar Logs directory for NLog configuration", e);
                return "../Logs/Toolbar/";
            }
        }
    }
}
