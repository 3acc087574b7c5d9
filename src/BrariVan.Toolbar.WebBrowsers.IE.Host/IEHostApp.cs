/*
 * Entry point of the out-of-process Internet Explorer host. The static constructor chooses the log
 * file path before the first logger is created. Main attaches the global exception and session
 * handlers, builds the Autofac container from the command-line service-host config, and resolves
 * the single IEHostApp. Run then gets settings through the callback adaptor, applies the proxy
 * settings, opens the service host, marks the subprocess as initialized and runs the WPF
 * dispatcher loop; when that loop ends, it calls Environment.Exit(0). The static fields carry the
 * config, container and app from Main into Run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Threading;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.InternetExplorer.Proxy;
using BrariVan.Toolbar.Foundation.OutProc;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using Microsoft.Win32;

namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    internal class IEHostApp
    {
        private static readonly ILog Log;
        /// <summary>
        /// This path is relative to the current working directory. It is used when no log-directory
        /// argument is given.
        /// </summary>
        private const String DefaultLogDirectory = @"..\Logs\Toolbar\IE";
        private const String LogParameter = "abprof.log_dir=";
        private static OutProcServiceHostConfig _serviceHostConfig;
        private static IContainer _container;
        private static IEHostApp _app;

        private readonly IWebBrowserHostCallbackAdaptor _callback;
        private readonly Func<IProxyConfigurator> _proxyConfigurationFactory;
        private readonly Func<IWinInetProxyConfigurator> _winInetProxyConfigurationFactory;
        private readonly IWebBrowserService _webBrowserService;
        private readonly IWebBrowserEventsListenerFactory _webBrowserEventsListenerFactory;
        private readonly IOutProcServiceHostFactory _outProcServiceHostFactory;

        /// <summary>
        /// Set by Run from the callback adaptor. The container's WebBrowserHostSettings
        /// registration reads this property on every resolve, so it only holds a value once Run has
        /// fetched it.
        /// </summary>
        public WebBrowserHostSettings Settings { get; private set; }

        /// <summary>
        /// The logger is created only on the last line, after the pid property and the
        /// IEHostLogFilePath environment variable are set.
        /// </summary>
        static IEHostApp()
        {
            var currentProcess = Process.GetCurrentProcess();
            log4net.GlobalContext.Properties["pid"] = currentProcess.Id;
            // The first argument starting with the prefix wins; for example,
            // abprof.log_dir=D:\Logs gives D:\Logs. With no such argument, DefaultLogDirectory is
            // used. An argument with nothing after the '=' gives an empty directory, and
            // Path.Combine then leaves just the file name, relative to the working directory.
            var logDir = Environment.GetCommandLineArgs()
                                           .Where(x => x.StartsWith(LogParameter))
                                           .Select(x => x.Substring(LogParameter.Length))
                                           .FirstOrDefault()
                                           ?? DefaultLogDirectory;
            // A process whose name contains "Compatible" writes to IECompatible.log; any other
            // writes to IE.log.
            var logFileName = currentProcess.ProcessName.Contains("Compatible") ? "IECompatible.log" : "IE.log";
            var logFilePath = Path.Combine(logDir, logFileName);
            Environment.SetEnvironmentVariable("IEHostLogFilePath", logFilePath);

            Log = LogManager.GetLogger<IEHostApp>();
        }

        public IEHostApp(IWebBrowserHostCallbackAdaptor callback, 
                         Func<IProxyConfigurator> proxyConfigurationFactory, 
                         Func<IWinInetProxyConfigurator> winInetProxyConfigurationFactory, 
                         IWebBrowserService webBrowserService, 
                         IWebBrowserEventsListenerFactory webBrowserEventsListenerFactory, 
                         IOutProcServiceHostFactory outProcServiceHostFactory)
        {
            _callback = callback;
            _proxyConfigurationFactory = proxyConfigurationFactory;
            _winInetProxyConfigurationFactory = winInetProxyConfigurationFactory;
            _webBrowserService = webBrowserService;
            _webBrowserEventsListenerFactory = webBrowserEventsListenerFactory;
            _outProcServiceHostFactory = outProcServiceHostFactory;
        }

        /// <summary>
        /// The thread hosts WPF windows and COM browser objects, both of which need a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main(String[] args)
        {
            // The handlers are attached first, so failures while the container is built are
            // already caught and logged.
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
            Dispatcher.CurrentDispatcher.UnhandledException += OnUnhandledDispatcherException;
            SystemEvents.SessionEnding += OnSystemSessionEnding;
            SystemEvents.SessionEnded += OnSystemSessionEnded;

            log4net.GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;

            // Kept in a static field because the container builder needs its callback address now
            // and Run passes it to the service host factory later.
            _serviceHostConfig = OutProcServiceHostConfig.FromCommandLineArgs(args);
            var containerBuilder = new IEHostContainerBuilder();
            _container = containerBuilder.Build(_serviceHostConfig);
            // IEHostApp is a single instance in the container, so this is the same object whose
            // Settings the WebBrowserHostSettings registration reads.
            _app = _container.Resolve<IEHostApp>();

            // Not awaited: the permission descriptor is logged on the thread pool whenever it
            // becomes available, without holding up startup. If the lookup faulted,
            // descriptorTask.Result throws inside the continuation, and that surfaces through the
            // unobserved-task handler.
            TaskHelper.IgnoreAwait(PermissionInformationProvider.GetProcessPermissions()
                                                                  .ContinueWith(descriptorTask =>
                                                                      {
                                                                          Log.Info(
                                                                                   String.Format(
                                                                                                 "Process permission descriptor: {0}",
                                                                                                 descriptorTask.Result));
                                                                      }, System.Threading.Tasks.TaskScheduler.Default));

            // Does not return normally, because Run ends the process with Environment.Exit(0).
            _app.Run();
        }

        /// <summary>
        /// Settings must be fetched before either proxy configurator runs, and both run before the
        /// service host is opened.
        /// </summary>
        private void Run()
        {
            Log.InfoFormat("Gettings and applying settings from the main process");
            Settings = _callback.GetHostSettings();
            // Each Func call resolves a fresh configurator; here each one is used just once.
            _proxyConfigurationFactory().Configure(Settings.ProxySettings);
            _winInetProxyConfigurationFactory().ConfigureForCurrentProcess(Settings.ProxySettings);

            Log.InfoFormat("Initializing IE service host");
            using (_outProcServiceHostFactory.Open(_serviceHostConfig, _webBrowserService))
            {
                Log.InfoFormat("Successfully initialized IE service host");
                // Set only after Open has succeeded. If Open throws, the marker is never set.
                new SubProcessInitializeMarker().MarkAsInitialized();
                using (_webBrowserEventsListenerFactory.CreateListener(ClickEventDispatcherHookObservableFactory.CreateClickEventObservable()))
                {
                    // Queued before Dispatcher.Run, so it runs as one of the first work items on
                    // the loop and names this thread as the main one.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => ThreadContext.CaptureAndNameAsMain()));
                    // Blocks until the dispatcher shuts down. The using blocks then dispose the
                    // listener first and the service host second.
                    Dispatcher.Run();
                }
                Log.InfoFormat("Dispatcher message loop exited");
            }
            Log.InfoFormat("Invoking Environment.Exit(0)");
            // Environment.Exit ends the process even if foreground threads are still running.
            Environment.Exit(0);
        }

        private static void OnProcessExit(Object sender, EventArgs e)
        {
            Log.InfoFormat("Process exiting...");
        }

        /// <summary>
        /// SetObserved stops the runtime from escalating the exception. Each flattened inner
        /// exception is then logged and reported as handled.
        /// </summary>
        private static void OnUnobservedTaskException(Object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            e.SetObserved();
            e.Exception.Flatten().Handle(ex =>
            {
                Log.ErrorFormat("Unobserved task exception in Synapse host process", ex);
                return true;
            });
        }

        private static void OnUnhandledException(Object sender, UnhandledExceptionEventArgs e)
        {
            // Every unhandled exception, on any thread, ends the process with exit code 1,
            // whatever IsTerminating says.
            Log.FatalFormat("Unhandled exception in IE host process (IsTerminating={0})", e.ExceptionObject as Exception, e.IsTerminating);

            Environment.Exit(1);
        }

        /// <summary>
        /// Setting Handled keeps the dispatcher loop running after an exception on the main thread,
        /// so the host keeps going.
        /// </summary>
        private static void OnUnhandledDispatcherException(Object sender, DispatcherUnhandledExceptionEventArgs args)
        {
            Log.InfoFormat("Unhandled exception in IE host main thread", args.Exception);
            args.Handled = true;
        }

        /// <summary>
        /// Both session handlers only log; neither takes any shutdown action.
        /// </summary>
        private static void OnSystemSessionEnding(Object sender, SessionEndingEventArgs e)
        {
            Log.InfoFormat("Session ending event with '{0}' reason", e.Reason);
        }

        private static void OnSystemSessionEnded(Object sender, SessionEndedEventArgs e)
        {
            Log.InfoFormat("Session ended event with '{0}' reason", e.Reason);
        }
    }
}
