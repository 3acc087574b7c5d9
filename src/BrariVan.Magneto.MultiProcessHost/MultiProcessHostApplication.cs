/*
 * Sets up the host application. It names the application, title and theme, reads the log directory
 * from the command line and prepares logging. Before the base start-up runs, it shows the
 * focus-stealing prevention window. After initialization it logs the process permissions and
 * switches to explicit shutdown. Dispatcher exceptions go to the exception strategy once the base
 * class has created it.
 */
using Common.Logging;
using BrariVan.Magneto.MultiProcessHost.MetadataProviders;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Instrumentation;
using GarlaTro.Application;
using GarlaTro.Application.Error;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using System.Windows;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Threading;
using System;

namespace BrariVan.Magneto.MultiProcessHost
{
    public partial class MultiProcessHostApplication : BaseApplication
    {
        private readonly Dispatcher _applicationDispatcher;
        /// <summary>
        /// Stays null until CreateUnhandledExceptionHandlingStrategy runs. Until then, dispatcher
        /// exceptions are left unhandled.
        /// </summary>
        private IExceptionHandlingStrategy _unhandledExceptionHandlingStrategy;
        private FocusStealPreventingWindow _focusStealPreventingWindow;

        public MultiProcessHostApplication()
        {
            _applicationDispatcher = Current.Dispatcher;
            _applicationDispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (_unhandledExceptionHandlingStrategy != null)
            {
                e.Handled = _unhandledExceptionHandlingStrategy.HandleError(e.Exception);
            }
        }

        protected override string GetLogDirectory()
        {
            var dir = GetCommandLineParameter("abprof.log_dir=");
            // With no "abprof.log_dir=" argument, or an empty value, the relative "Log" directory
            // is used.
            return string.IsNullOrEmpty(dir) ? "Log" : dir;
        }

        protected override ILog CreateLogger()
        {
            Environment.SetEnvironmentVariable("LogDirectory", LogDirectory);

            // Stores the process id in log4net's global context so it can be added to every log
            // entry.
            log4net.GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            return LogManager.GetLogger<MultiProcessHostApplication>();
        }

        protected override void OnExit(ExitEventArgs arguments)
        {
            // Unsubscribes before the base exit runs. log4net is shut down only afterwards, so any
            // logging during base.OnExit is still written.
            _applicationDispatcher.UnhandledException -= OnDispatcherUnhandledException;
            base.OnExit(arguments);

            log4net.LogManager.Shutdown();
        }

        protected override Prerequisite<string> GetApplicationIdentifier()
        {
            return new ValuePrerequisite<string>("DesktopShell");
        }

        protected override IExceptionHandlingStrategy CreateUnhandledExceptionHandlingStrategy()
        {
            return _unhandledExceptionHandlingStrategy = new UnhandledExceptionHandlingStrategy();
        }

        protected override Prerequisite<string> GetApplicationTitle()
        {
            return new ValuePrerequisite<string>("Autobahn");
        }

        protected override Prerequisite<string> GetDefaultTheme()
        {
            return new ValuePrerequisite<string>("Night");
        }

        protected override void OnBeforeStartup()
        {
            ProcessAppUserModelIdHelper.SetProcessAppId();

            // Shown before base.OnBeforeStartup, so the window is in place before the rest of
            // start-up runs.
            _focusStealPreventingWindow = new FocusStealPreventingWindow();
            _focusStealPreventingWindow.Show();

            base.OnBeforeStartup();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            TaskHelper.IgnoreAwait(PermissionInformationProvider.GetProcessPermissions().ContinueWith(
                descriptorTask => Logger.Info($"Process permission descriptor: {descriptorTask.Result}"),
                TaskScheduler.Default));

            // From here on the application stays alive when its windows close, until Shutdown is
            // called explicitly.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        string GetCommandLineParameter(string parameterPrefix)
        {
            var arguments = Environment.GetCommandLineArgs();
            foreach (var argument in arguments)
            {
                if (argument.StartsWith(parameterPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    // Matching ignores case, and the first matching argument wins. For example,
                    // "ABPROF.LOG_DIR=D:\Logs" with the prefix "abprof.log_dir=" returns
                    // "D:\Logs".
                    return argument.Remove(0, parameterPrefix.Length);
                }
            }

            return string.Empty;
        }
    }
}
