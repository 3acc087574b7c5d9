/*
 * Entry point of a checker that runs either as a host emulator, when the command line contains
 * EmulateHost, or as a client. Both roles read the shared parameters from the command line and
 * build the container. The host emulator starts a copy of its own executable, whose command line
 * from ToCommandLineArguments carries no EmulateHost, so one binary plays both ends. It checks the
 * components that the given parameters already name and logs the results. The client builds a
 * checker from the parameters it was launched with and runs it under a 60-second limit. Logging is
 * set up in the static constructor, and each exit path shuts log4net down.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Native;
using BrariVan.Toolbar.IpcChecker.IpcChecks;
using Microsoft.Win32;

namespace BrariVan.Toolbar.IpcChecker
{
    internal static class Program
    {
        private static readonly ILog Log;
        private static readonly bool IsHostEmulator;

        /// <summary>
        /// The role is worked out before XmlConfigurator.Configure reads the configuration, so the
        /// "pid" and "LogFileNamePostfix" properties are already set when it runs. The host
        /// emulator gets a "_Host" postfix, and the client gets an empty one.
        /// </summary>
        static Program()
        {
            log4net.GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            // Environment.GetCommandLineArgs is used because the static constructor runs before
            // Main receives its args.
            IsHostEmulator = NeedEmulateHost(Environment.GetCommandLineArgs());
            log4net.GlobalContext.Properties["LogFileNamePostfix"] = IsHostEmulator ? "_Host" : string.Empty;
            log4net.Config.XmlConfigurator.Configure();
            Log = LogManager.GetLogger("IpcChecker");
            WindowsErrorReportingHelper.DisableWindowsCrashReportingDialogForCurrentProcess();
        }

        internal static void Main(string[] args)
        {
            try
            {
                Log.Info("Launched with params: " + string.Join(" ", args));
                AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
                AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
                TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
                SystemEvents.SessionEnding += OnSystemSessionEnding;
                SystemEvents.SessionEnded += OnSystemSessionEnded;
                // Parameters are parsed the same way in both roles. The host emulator passes them
                // to the factory and on to the child's command line.
                var communicationParams = CheckIpcParams.FromCommandLineArguments(args);
                var containerBuilder = new IpcCheckerContainerBuilder();
                using (var container = containerBuilder.Build())
                {
                    if (IsHostEmulator)
                    {
                        Log.Info("Launched like host");
                        var hostLauncher = container.Resolve<IIpcChecksHostLauncher>();
                        var ipcCheckersFactory = container.Resolve<IIpcCheckersFactory>();
                        // The running assembly's path serves as the client executable, so the
                        // child is another instance of this program.
                        var executableCheckerPath = Assembly.GetExecutingAssembly().Location;
                        // GetAwaiter().GetResult() blocks on the async launch and rethrows the
                        // original exception into the catch below, not an AggregateException.
                        var ipcChecksResult = hostLauncher.Launch(executableCheckerPath, communicationParams,
                                () => ipcCheckersFactory.CreateHostIpcCheckerForExistingParams(communicationParams))
                            .GetAwaiter().GetResult();
                        // Each result pair is logged as "name: value", so two pairs become, for
                        // example, "a: x, b: y".
                        var ipcChecksResultString = string.Join(", ",
                            ipcChecksResult.Select(t => t.Item1 + ": " + t.Item2));
                        Log.Info("Result of ipc checks: " + ipcChecksResultString);
                        Log.Info("Emulator finished successfully");
                    }
                    else
                    {
                        Log.Info("Launched like client");
                        var clientIpcCheckerFactory = container.Resolve<IClientIpcCheckerFactory>();
                        LaunchClient(communicationParams, clientIpcCheckerFactory).GetAwaiter().GetResult();
                        Log.Info("All communication checks successfully completed");
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in either role is logged and swallowed here, so Main returns
                // normally after the finally block.
                Log.Error("Error in main method", e);
            }
            finally
            {
                log4net.LogManager.Shutdown();
            }
        }

        private static bool NeedEmulateHost(string[] args)
        {
            var parser = new CommandLineArgumentParser(args);
            return parser.CommandLineArgumentExists("EmulateHost");
        }

        private static async Task LaunchClient(CheckIpcParams communicationParams,
            IClientIpcCheckerFactory clientIpcCheckerFactory)
        {
            // This 60-second token is passed to every component's Launch.
            var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(60));
            using (var clientIpcChecker = clientIpcCheckerFactory.CreateClientIpcChecker(communicationParams))
            {
                await clientIpcChecker.Launch(cancellationTokenSource.Token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Flushes the log on process exit, including exits that never reach Main's finally block.
        /// </summary>
        private static void OnProcessExit(object sender, EventArgs e)
        {
            Log.InfoFormat("Process exiting...");
            log4net.LogManager.Shutdown();
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Marking the exception observed keeps the runtime's unobserved-exception handling
            // from escalating it. Returning true from Handle treats every inner exception as
            // handled, so nothing is rethrown.
            e.SetObserved();
            e.Exception.Flatten().Handle(ex =>
            {
                Log.ErrorFormat("Unobserved task exception in IpcChecker process", ex);
                return true;
            });
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The finally block flushes logging and exits with code 1 even if logging the
            // exception throws.
            try
            {
                Log.FatalFormat("Unhandled exception in IpcChecker process (IsTerminating={0})", e.ExceptionObject as Exception, e.IsTerminating);
            }
            finally
            {
                log4net.LogManager.Shutdown();
                Environment.Exit(1);
            }
        }

        private static void OnSystemSessionEnding(object sender, SessionEndingEventArgs e)
        {
            Log.InfoFormat("Session ending event with '{0}' reason", e.Reason);
        }

        private static void OnSystemSessionEnded(object sender, SessionEndedEventArgs e)
        {
            Log.InfoFormat("Session ended event with '{0}' reason", e.Reason);
        }
    }
}
