/*
 * Starts the WPF toolbar application and lets only one instance run per user session for a given
 * location and user name. The static constructor runs before any logger is created: it discards
 * console output, picks the log directory and configures logging. The first instance bootstraps
 * the toolbar. A later instance reads a saml line from stdin, adds it to its arguments, forwards
 * them to the first instance and exits. The first instance waits for `_toolbarNgLite`, which
 * `Bootstrap` sets, to be initialized, and then launches the requested app on the thread pool.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using log4net;
using NLog;
using Plexus.Logging.NLog;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Lite.Model.Configuration;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;
using ILog = Common.Logging.ILog;
using LogManager = Common.Logging.LogManager;

namespace BrariVan.Toolbar.Lite
{
    /// <summary>Interaction logic for App.xaml</summary>
    public partial class App : InstanceAwareApplication
    {
        /// <summary>
        /// Relative directory used when no argument starts with `LogParameter`.
        /// </summary>
        private const string DefaultLogDirectory = @"..\..\log";
        /// <summary>
        /// Prefix of the log directory argument; for "ngl.logDirectory=C:\logs" the text after it,
        /// "C:\logs", becomes the log directory.
        /// </summary>
        private const string LogParameter = "ngl.logDirectory=";
        private static readonly ILog Log;
        private readonly IUnhandledExceptionsHook _exceptionsHooks;
        /// <summary>
        /// Assigned only by `Bootstrap` in the first instance, and read from a thread pool thread
        /// in `OnStartupNextInstance`, which polls until it is non-null and `Initialized`.
        /// </summary>
        private ToolbarNgLite? _toolbarNgLite;

        static App()
        {
            // Replaces the standard output and error writers with `StreamWriter.Null`, so anything
            // written to the console is discarded; standard input is left alone and
            // `ReadSamlFromStandartInput` still reads it.
            Console.SetOut(StreamWriter.Null);
            Console.SetError(StreamWriter.Null);
            // Adds the process id as a log4net global property for log layouts.
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;

            // We need to set up NgLiteLogDirectory early because it will be cached during static constructors. 
            var ngLogDirectory =
                Environment.GetCommandLineArgs()
                           .Where(x => x.StartsWith(LogParameter))
                           .Select(x => x.Substring(LogParameter.Length))
                           .FirstOrDefault()
                ?? DefaultLogDirectory;

            // Publishes the same directory both as an environment variable and in NLog's global
            // diagnostics context; `ReconfigExistingLoggers` then lets loggers that already exist
            // pick up the values.
            Environment.SetEnvironmentVariable("NgLiteLogDirectory", ngLogDirectory);
            GlobalDiagnosticsContext.Set("PlexusLogDirectory", ngLogDirectory);
            NLog.LogManager.ReconfigExistingLoggers();
            // `Log` is created only after the log directory is configured.
            Log = LogManager.GetLogger<App>();
        }

        /// <summary>Initializes a new instance of the <see cref="App" /> class.</summary>
        public App() : base(ApplicationInstanceAwareness.UserSession)
        {
            // Writes the startup banner through the static `Log`, which the static constructor has
            // already created.
            InitializeLogging();
            // The hook is bound to this dispatcher; its `MessageBoxService` is assigned later, in
            // `Bootstrap`.
            _exceptionsHooks = new UnhandledExceptionsHook(Dispatcher);
            Log.Debug("Init component");
            InitializeComponent();
        }

        /// <summary>
        /// Two launches with the same `NgLiteLocation` and user name get the same id; upper-casing
        /// makes the match case-insensitive. A different user or location gets its own first
        /// instance.
        /// </summary>
        protected override string GenerateInstanceId(System.Windows.StartupEventArgs startupEventArgs)
        {
            var liteToolbarCommandLineArgumentsParser = new LiteCommandLineParametersParser();
            var args = liteToolbarCommandLineArgumentsParser.Parse(startupEventArgs.Args);
            var instanceId = $"FB4DCDEB-8828-4951-B54E-4D2F1F175B06_{args.NgLiteLocation}_{args.UserCredentials.UserName}";
            return instanceId.ToUpperInvariant();
        }

        /// <summary>
        /// Runs in the later instance before its arguments are sent to the first one; a failure
        /// while reading stdin is only logged, and the original arguments are still forwarded.
        /// </summary>
        protected override void SignalStartupNextInstance(Uri? uri, string[] args, bool bringToFront)
        {
            Log.InfoFormat(
                "Reading saml from next instance stdin to provide it as argument to the first instance.");
            try
            {
                var saml = ReadSamlFromStandartInput();

                if (!string.IsNullOrWhiteSpace(saml))
                {
                    // Copies the arguments into an array one longer; for example ["a", "b"] with
                    // saml "X" becomes ["a", "b", "ngl.saml=X"].
                    var extendedArgs = new string[args.Length + 1];
                    args.CopyTo(extendedArgs, 0);
                    extendedArgs[args.Length] = "ngl.saml=" + saml;
                    args = extendedArgs;
                    Log.InfoFormat("Argument ngl.saml added to the list of arguments to pass it to the first instance");
                }
                else
                {
                    Log.WarnFormat("Saml is not specified in stdin");
                }
            }
            catch (Exception e)
            {
                Log.ErrorFormat(
                    "Reading saml from next instance stdin to provide it as argument to the first instance.",
                    e);
            }

            base.SignalStartupNextInstance(uri, args, bringToFront);
        }

        /// <summary>
        /// Returns the first line of stdin, or an empty string when stdin is `StreamReader.Null` or
        /// reading throws an `IOException`.
        /// </summary>
        private static string ReadSamlFromStandartInput()
        {
            var reader = Console.In;
            if (reader != StreamReader.Null)
            {
                try
                {
                    return reader.ReadLine();
                }
                catch (IOException e)
                {
                    Log.Error("Error reading std-in", e);
                }
            }

            return string.Empty;
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e, bool isFirstInstance)
        {
            base.OnStartup(e, isFirstInstance);
            Log.InfoFormat($"Starting up. This is {(isFirstInstance ? "first" : "second")} instance");
            if (!isFirstInstance)
            {
                // Nothing to bootstrap here. First instance will ask us what to do via SignalStartupNextInstance if needed.
                return;
            }

            Log.Debug("Bootstrapping toolbar");
            // Only the first instance builds the toolbar; the call returns at its first await, and
            // the rest continues asynchronously.
            Bootstrap();
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
            // Background. Next instance causes to start a new app inside a first instance, and this behaviour should be avoided.
            e.BringToForeground = false;
            // The launch runs on the thread pool, so this handler returns to the base class
            // without waiting for it.
            TaskHelper.ScheduleOnThreadPool(
                async () =>
                {
                    try
                    {
                        Log.DebugFormat(
                            "Command line parameters for second: '{0}'",
                            e.Args.FormatArgs());
                        Log.Debug(
                            "Waiting for ng lite to be initialized with timeout 5 sec.");
                        // Polls for up to 5 seconds; if the toolbar was never created or has not
                        // finished `Initialize` by then, the request is dropped.
                        if (!SpinWait.SpinUntil(
                            () => _toolbarNgLite != null && _toolbarNgLite.Initialized,
                            TimeSpan.FromSeconds(5)))
                        {
                            Log.Warn(
                                "NG Lite is not initialized within 5 seconds. Aborting second instance initialization.");
                            return;
                        }

                        Log.Debug("Starting launch workflow for request by second toolbar instance.");
                        await _toolbarNgLite.LaunchNextApp(e.Args.ToArray());
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception);
                        // Passes `false` here, whereas the catch-all in `Bootstrap` passes `true`.
                        _exceptionsHooks.ShowErrorMessageBox(false);
                    }
                });
            base.OnStartupNextInstance(e);
        }

        protected override void OnStartupSignaledToPriorApplicationSucceeded()
        {
            base.OnStartupSignaledToPriorApplicationSucceeded();
            Log.Info("First instance of toolbar was asked to start app. Second instance is now exiting.");
            // Exit code 0 once the first instance has accepted the request.
            Shutdown(0);
        }

        protected override void OnStartupSignaledToPriorApplicationFailed()
        {
            base.OnStartupSignaledToPriorApplicationFailed();
            Log.Warn(
                "Failed to ask first instance of toolbar to start an app." +
                "Second instance is now exiting with code -2.");
            // Exit code -2 when forwarding fails.
            Shutdown(-2);
        }

        /// <summary>
        /// Declared `async void`, so it handles every exception itself. The steps run in order:
        /// create, `Initialize`, wire the message box service, then `Run`. The `finally` disposes
        /// the `LoggingInitializer` only after `Run` completes or a step fails.
        /// </summary>
        private async void Bootstrap()
        {
            LoggingInitializer? plexusLogging = null;
            try
            {
                plexusLogging = new LoggingInitializer();
                Log.Debug("Creating toolbar");
                _toolbarNgLite = new ToolbarNgLite();

                Log.Debug("Initializing toolbar");
                var application = new ApplicationAdapter(this);
                // The same adapter is passed for both parameters.
                await _toolbarNgLite.Initialize(application, application);

                Log.Debug("Assign message box service to errors handler");
                // Resolved from `Container`, which is used only after `Initialize` has completed.
                _exceptionsHooks.MessageBoxService = _toolbarNgLite.Container.Resolve<IMessageBoxService>();


                Log.Debug("Run toolbar");
                ProcessAppUserModelIdHelper.SetProcessAppId();
                // The permission lookup is not awaited; its continuation logs the result on the
                // default scheduler and does not hold up `Run`.
                TaskHelper.IgnoreAwait(
                    PermissionInformationProvider.GetProcessPermissions()
                                                 .ContinueWith(
                                                     descriptorTask =>
                                                         Log.Info(
                                                             $"Process permission descriptor: {descriptorTask.Result}"),
                                                     TaskScheduler.Default));
                // `Run` is moved onto the thread pool but still awaited, so the `finally` block
                // waits for it.
                await TaskHelper.ScheduleOnThreadPool(() => _toolbarNgLite.Run());
            }
            catch (StartupInterruptedException e)
            {
                // An interrupted startup is logged at info level and the app shuts down, with no
                // error dialog.
                Log.Info($"Startup interrupted. {e.Message}");
                Shutdown();
            }
            catch (Exception exception)
            {
                Log.Fatal(exception);
                _exceptionsHooks.ShowErrorMessageBox(true);
            }
            finally
            {
                plexusLogging?.Dispose();
            }
        }

        private static void InitializeLogging()
        {
            const string LogHeader = @"
  _   _           _      _____              _      _ _       
 | \ | |         | |    / ____|            | |    (_) |      
 |  \| | _____  _| |_  | |  __  ___ _ __   | |     _| |_ ___ 
 | . ` |/ _ \ \/ / __| | | |_ |/ _ \ '_ \  | |    | | __/ _ \
 | |\  |  __/>  <| |_  | |__| |  __/ | | | | |____| | ||  __/
 |_| \_|\___/_/\_\\__|  \_____|\___|_| |_| |______|_|\__\___|
                                          ";

            // Writes a separator, the banner, the assembly version and the full command line.
            Log.Info(new string('-', 60));
            Log.Info(LogHeader);
            Log.Info("Application starting");
            Log.InfoFormat("Version: {0}", typeof(App).Assembly.GetName().Version);
            Log.InfoFormat("Command line parameters are: '{0}'", Environment.CommandLine);
        }
    }
}
