/*
 * Wraps the lite toolbar's startup and app launching around an Autofac container. Initialize must
 * run first: it builds the container through the overridable CreateContainerBuilder and
 * InitializeContainerOverride pair, sets Context, and may start a simulator UI. Run and
 * LaunchNextApp then share one lazily created startup task. The startup workflow therefore
 * executes once, on first demand, and every launch waits for it to finish. Each launch resolves
 * ILaunchAppWorkflow from the container and hands the work to TaskHelper.RunOnThreadPool.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.UI;
using BrariVan.Toolbar.Foundation.UI.Startup;
using BrariVan.Toolbar.Lite.Workflow.LaunchApp;
using BrariVan.Toolbar.Lite.Workflow.Startup;

namespace BrariVan.Toolbar.Lite
{
    /// <summary>
    /// Autobahn lite service wrapper
    /// </summary>
    public class ToolbarNgLite
    {
        private static readonly ILog Log = LogManager.GetLogger<ToolbarNgLite>();
        /// <summary>
        /// Created with the default Lazy&lt;T&gt; constructor, which is thread-safe, so concurrent
        /// first calls to Run or LaunchNextApp still start the workflow only once. A faulted
        /// startup task stays cached, so later launches see the same failure again.
        /// </summary>
        private Lazy<Task> _startupTask;

        /// <summary>True if registrations for container have already been set up.</summary>
        public bool Initialized
        {
            // Container is assigned before the simulator UI is loaded, so this reads true while
            // Initialize is still awaiting ConditionallyLoadSimulatorUIAsync.
            get
            {
                return Container != null;
            }
        }

        /// <summary>Autofac container</summary>
        public IContainer Container { get; private set; }

        /// <summary>Holds the toolbar context.</summary>
        public ToolbarContext Context { get; private set; }

        /// <summary>Creates a ToolbarNgLite instance.</summary>
        public ToolbarNgLite()
        {
            // Nothing runs here; the factory runs on the first read of Value, which is why
            // Container and Context may still be null at construction.
            _startupTask = new Lazy<Task>(
                () =>
                TaskHelper.RunOnThreadPool(
                    async () =>
                    {
                        // Container is read when the factory runs, so calling Run or LaunchNextApp
                        // before Initialize fails at this point.
                        var startupWorkflow = Container.Resolve<IStartupWorkflow>();
                        var startupPerfMonitor = new PerfMonitor();
                        await startupWorkflow.Perform(Context, startupPerfMonitor);
                        // Reached only if Perform completes, so a failed startup logs no
                        // instrumentation report.
                        startupPerfMonitor.LogStartupInstrumentationReport("NG Lite");
                    }));
        }

         /// <summary>
        /// Runs LaunchFirstApp()
        /// </summary>
        public async Task Run()
        {
            await LaunchFirstApp();
        }

        /// <summary>
        /// Initialize 
        /// </summary>
        /// <param name="applicationDebug">Desktop object used to determine if the toolbar has focus</param>
        public async Task Initialize(IApplication application, IApplicationDebug applicationDebug)
        {
            ThreadContext.CaptureAndNameAsMain();

            var commandLine = new CommandLineArguments();
            // Container is set before the simulator step below, which resolves services from it.
            Container = InitializeContainerOverride(application, applicationDebug, commandLine);
            await ConditionallyLoadSimulatorUIAsync(Container, commandLine);
        }

         /// <summary>
        /// Conditionally load the simulator UI.
        /// </summary>
        private async Task ConditionallyLoadSimulatorUIAsync(IContainer container, ICommandLineArguments toolbarArguments)
        {
             // Without the simulator flag nothing is resolved, and Initialize finishes as soon as
             // the container is built.
             if (!toolbarArguments.EnableSimulator)
            {
                return;
            }
            Log.Info("Loading simulator UI...");
            var simulatorUIEntry = container.Resolve<ISimulatorUIEntryPoint>();
            
            var toolbarContext = container.Resolve<IToolbarContext>();
            // Subscribed before Start is awaited, so the entry point is wired to ToolbarStarted
            // before it begins.
            toolbarContext.ToolbarStarted += simulatorUIEntry.ToolbarStarted;
            await simulatorUIEntry.Start();
        }

         /// <summary>
        /// Creates a new container builder.
        /// Override to add/modify Autofac registrations.
        /// </summary>
        protected virtual ContainerBuilder CreateContainerBuilder(
            IApplication application, 
            IApplicationDebug applicationDebug, 
            ICommandLineArguments toolbarArguments)
        {
            // A fresh Context is created on every call, and the startup factory later reads the
            // Context property at the moment it runs. An override of InitializeContainerOverride
            // that skips this method leaves Context null.
            Context = new ToolbarContext();
            Context.SetIsNgLiteInstance(true);
            var builder = new ToolbarLiteContainerBuilder().Create(Context, application, applicationDebug);
            if (toolbarArguments.EnableSimulator)
            {

                Log.WarnFormat("Loading simulators...");

                var currentAssembly = typeof(App).Assembly;
                // Simulator registrations go into the builder before Build, so they can take part
                // in the container that Initialize keeps.
                SimulatorLoader.LoadSimulators(builder, currentAssembly);
            }
            return builder;
        }

         /// <summary>
        /// Initializes the container override.
        /// </summary>
        protected virtual IContainer InitializeContainerOverride(IApplication application, IApplicationDebug applicationDebug, ICommandLineArguments toolbarArguments)
        {
            var builder = CreateContainerBuilder(application, applicationDebug, toolbarArguments);
            return builder.Build();
        }

        private async Task LaunchFirstApp()
        {
            // Every launch first awaits the shared startup task, so no app launches before startup
            // completes, and a startup failure is rethrown here.
            await _startupTask.Value;

            await TaskHelper.RunOnThreadPool(
                () =>
                Container.Resolve<ILaunchAppWorkflow>().LaunchFirstApp());
        }

        /// <summary>
        /// Launches the next app.
        /// </summary>
        /// <param name="commandLineArguments">The command line arguments.</param>
        public async Task LaunchNextApp(string[] commandLineArguments)
        {
            await _startupTask.Value;

            await TaskHelper.RunOnThreadPool(
                async () =>
                await Container.Resolve<ILaunchAppWorkflow>().LaunchNextApp(commandLineArguments, true));
        }
    }
}
