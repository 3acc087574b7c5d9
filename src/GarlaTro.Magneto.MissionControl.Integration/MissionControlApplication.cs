using System;
using System.Diagnostics;
using GarlaTro.Application;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Magneto.MissionControl.Integration
{
    /// <summary>
    /// Mission control WPF application
    /// </summary>
    public sealed class MissionControlApplication : BaseApplication
    {
        /// <summary>
        /// Gets the log directory.
        /// </summary>
        /// <returns>System.String</returns>
        protected override string GetLogDirectory()
        {
            // Matches "abprof.log_dir=" without regard to case; the first matching argument wins.
            string logDir = GetCommandLineParameter("abprof.log_dir=");
            if (!string.IsNullOrEmpty(logDir))
            {
                return logDir;
            }

            // A relative path, resolved against the current working directory.
            return "Log";
        }

        /// <summary>
        /// Creates the logger.
        /// </summary>
        /// <returns>ILog</returns>
        protected override Common.Logging.ILog CreateLogger()
        {
            // Set before the first logger is obtained so log4net configuration can expand
            // LogDirectory and pid when the appenders start.
            Environment.SetEnvironmentVariable("LogDirectory", LogDirectory);
            log4net.GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            return Common.Logging.LogManager.GetLogger<MissionControlApplication>();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Application.Exit" /> event.
        /// </summary>
        /// <param name="arguments">An <see cref="T:System.Windows.ExitEventArgs" /> that contains the event data.</param>
        protected override void OnExit(System.Windows.ExitEventArgs arguments)
        {
            base.OnExit(arguments);
            // Runs after base.OnExit so that messages logged during exit are flushed before the
            // appenders close.
            log4net.LogManager.Shutdown();
        }

        /// <summary>
        /// Gets the application identifier.
        /// </summary>
        /// <returns>The prerequisite providing the application instance identifier.</returns>
        protected override Prerequisite<string> GetApplicationIdentifier()
        {
            return new ValuePrerequisite<string>("DesktopShell");
        }

        /// <summary>
        /// Gets the title of the Application.
        /// </summary>
        /// <returns>The prerequisite providing the app title.</returns>
        protected override Prerequisite<string> GetApplicationTitle()
        {
            return new ValuePrerequisite<string>("Autobahn");
        }

        /// <summary>
        /// Creates the unhandled exception handling strategy.
        /// </summary>
        /// <remarks>
        /// Implementation overrides should return <see cref="P:GarlaTro.Contracts.Exceptions.WellKnownExceptionStrategies.Unhandled"/>
        /// unless absolutely necessary.
        /// </remarks>
        /// <returns>IExceptionHandlingStrategy</returns>
        protected override IExceptionHandlingStrategy CreateUnhandledExceptionHandlingStrategy()
        {
            return CreateLoggingExceptionHandlingStrategy();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Closing windows no longer ends the process; Shutdown must be called explicitly.
            ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
        }

        protected override Prerequisite<string> GetDefaultTheme()
        {
            return new ValuePrerequisite<string>("Night");
        }

        private string GetCommandLineParameter(string parameterPrefix)
        {
            // The first entry is the executable path, which is checked like any other argument.
            foreach (string commandLineParameter in Environment.GetCommandLineArgs())
            {
                if (
                    commandLineParameter.StartsWith(parameterPrefix,
                        StringComparison.OrdinalIgnoreCase))
                {
                    // For "ABPROF.LOG_DIR=C:\x" this returns "C:\x"; an argument with nothing
                    // after the prefix returns empty, and the default is used.
                    return commandLineParameter.Remove(0, parameterPrefix.Length);
                }
            }

            return string.Empty;
        }
    }
}
