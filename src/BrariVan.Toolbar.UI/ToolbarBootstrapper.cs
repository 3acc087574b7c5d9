/*
 * Builds the Autofac container and starts the application through IApplicationStartup, raising
 * ToolbarStarted once startup succeeds. The container callback adds the caller's registrations
 * and, when the simulator argument is set, the simulator module, whose UI is started before
 * anything else. A StartupInterruptedException leads to a quiet shutdown with its reason; any
 * other failure is logged, reported through the context, shown to the user and treated as a crash.
 * Both go through services resolved from the container. The constructor subscribes to power-mode
 * changes and Dispose removes that subscription and disposes the container.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Foundation.UI.UserMessageService;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;
using Microsoft.Win32;

namespace BrariVan.Toolbar.UI
{
    public class ToolbarBootstrapper : IDisposable
    {
        /// <summary>
        /// Selects which user message a crash shows; only disk-full is told apart.
        /// </summary>
        enum CrashCause
        {
            Unknown = 0,
            InsufficientDiskSpace = 1
        }
        private static readonly ILog Log = LogManager.GetLogger<ToolbarBootstrapper>();

        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IApplication _application;
        private readonly IApplicationDebug _applicationDebug;
        private readonly Action<ContainerBuilder> _additionalRegistrations;
        private readonly Action<IContainer> _containerBuiltHook;
        private readonly IMigrationsProvider _migrationsProvider;
        private readonly ToolbarContext _toolbarContext;
        /// <summary>
        /// Null until BootstrapAsync builds it and again after DisposeContainer.
        /// </summary>
        private IContainer _container;

        public ToolbarBootstrapper(Action<ContainerBuilder> additionalRegistrations, Action<IContainer> containerBuiltHook,
            IMigrationsProvider migrationsProvider, ICommandLineArguments commandLineArguments, IApplication application,
            IApplicationDebug applicationDebug, ToolbarContext toolbarContext)
        {
            _additionalRegistrations = additionalRegistrations;
            _containerBuiltHook = containerBuiltHook;
            _migrationsProvider = migrationsProvider;
            _commandLineArguments = commandLineArguments;
            _application = application;
            _applicationDebug = applicationDebug;
            _toolbarContext = toolbarContext;
            // SystemEvents is static and keeps this object referenced until Dispose unsubscribes.
            SystemEvents.PowerModeChanged += SystemEventsOnPowerModeChanged;
        }

        public async Task BootstrapAsync(PerfMonitor startupPerfMonitor, Assembly entryAssembly)
        {
            // Remains null on success; any value means startup must end in a shutdown.
            ShutdownReason? shutdownReason = null;
            var crashCause = CrashCause.Unknown;
            try
            {
                var toolbarContainerBuilder = new ToolbarContainerBuilder();
                _container = toolbarContainerBuilder.BuildContainer(_application, _applicationDebug, _toolbarContext,
                    startupPerfMonitor, entryAssembly,
                    _migrationsProvider,
                    _commandLineArguments,
                    cb =>
                    {
                        // Runs during the build: the caller's registrations first, then the
                        // simulator module.
                        if (_additionalRegistrations != null)
                        {
                            _additionalRegistrations(cb);
                        }

                        if (_commandLineArguments.EnableSimulator)
                        {
                            Log.WarnFormat("Loading simulators...");
                            SimulatorLoader.LoadSimulators(cb, entryAssembly);
                        }
                    },
                    _containerBuiltHook);
                // Done before StartAsync so the simulator's handler is subscribed before
                // OnToolbarStarted raises the event.
                await ConditionallyLoadSimulatorUIAsync(startupPerfMonitor, _container);

                var applicationStartup = _container.Resolve<IApplicationStartup>();
                startupPerfMonitor.RecordStep("Resolve IApplicationStartup");
                try
                {
                    // A watcher failure is only logged and does not stop startup.
                    _container.Resolve<IProcessRamWatcher>()
                        .RegisterToolbarProcess(Process.GetCurrentProcess(), "TBNG",
                            _toolbarContext.ToolbarSessionId.ToString());
                }
                catch (Exception e)
                {
                    Log.Info("Failed to start ram watcher. " + e.Message);
                }

                await applicationStartup.StartAsync(_toolbarContext, startupPerfMonitor);
                _toolbarContext.OnToolbarStarted();
            }
            catch (StartupInterruptedException e)
            {
                Log.Info("Startup interrupted. " + e.Message);
                shutdownReason = e.ShutdownReason;
            }
            catch (Exception e)
            {
                Log.Fatal(e);
                var toolbarFailedToStartEventArgs = new FailedToStartEventArgs(e);
                _toolbarContext.OnToolbarFailedToStart(toolbarFailedToStartEventArgs);
                shutdownReason = ShutdownReason.Crash;

                // Disk-full is checked on the exception itself to choose the specific message.
                if (e.IsDiskFull())
                {
                    crashCause = CrashCause.InsufficientDiskSpace;
                }
            }

            if (shutdownReason != null)
            {
                // Without a container there is no message or shutdown service; the exception
                // reaches App.OnStartup, which shows the generic message and exits with -1.
                if (_container == null)
                {
                    throw new Exception("Failed to build container");
                }
                // Only crashes show a message; a planned interruption shuts down without
                // one.
                if (shutdownReason.Value == ShutdownReason.Crash)
                {
                    UserMessageType type;
                    switch (crashCause)
                    {
                        case CrashCause.InsufficientDiskSpace:
                            type = UserMessageType.ErrorOnToolbarStartupInsufficientDiskSpace;
                            break;
                        default:
                            type = UserMessageType.ErrorOnToolbarStartup;
                            break;
                    }

                    await _container.Resolve<IUserMessageService>().Show(type);
                }

                // Interruptions and crashes both end here, passing the recorded reason.
                await _container.Resolve<IInternalShutdownService>().ShutdownAsync((ShutdownReason) shutdownReason);
            }
        }

        private async Task ConditionallyLoadSimulatorUIAsync(PerfMonitor startupPerfMonitor, IContainer container)
        {
            if (_commandLineArguments.EnableSimulator)
            {
                Log.Info("Loading simulator UI...");
                var entryPoint = container.Resolve<ISimulatorUIEntryPoint>();
                _toolbarContext.ToolbarStarted += entryPoint.ToolbarStarted;
                await entryPoint.Start();
                startupPerfMonitor.RecordStep("Start simulators");
            }
        }

        /// <summary>
        /// Clearing the field makes repeated calls do nothing.
        /// </summary>
        private void DisposeContainer()
        {
            if (_container != null)
            {
                Log.InfoFormat("Disposing container");
                _container.Dispose();
                _container = null;
                Log.InfoFormat("Container disposed");
            }
        }

        public void Dispose()
        {
            SystemEvents.PowerModeChanged -= SystemEventsOnPowerModeChanged;
            DisposeContainer();
        }

        public void OnStartupNextInstance(NextInstanceStartupEventArgs nextInstanceStartupEventArgs)
        {
            _toolbarContext.OnNextInstanceStartup(nextInstanceStartupEventArgs);
        }

        private void SystemEventsOnPowerModeChanged(object sender, PowerModeChangedEventArgs powerModeChangedEventArgs)
        {
            // Resume and suspend are only logged; a status change is ignored.
            switch (powerModeChangedEventArgs.Mode)
            {
                case PowerModes.Resume:
                    Log.Info("OS is resumed from sleep or hibernate.");
                    break;
                case PowerModes.StatusChange:
                    break;
                case PowerModes.Suspend:
                    Log.Info("OS is going into sleep or hibernate.");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(powerModeChangedEventArgs), powerModeChangedEventArgs.Mode, string.Empty);
            }
        }

    }
}
