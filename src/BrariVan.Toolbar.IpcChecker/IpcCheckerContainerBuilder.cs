/*
 * Builds the Autofac container for the checker process from the foundation modules, the checker's
 * own module and a command-line instance, logging before and after the build.
 */
using System.Reflection;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.IpcChecker
{
    internal class IpcCheckerContainerBuilder
    {
        public IContainer Build()
        {
            Log.InfoFormat("Building container");

            var builder = new ContainerBuilder();

            // The standard foundation module is handed this executable's assembly, found through
            // the builder's own type.
            builder.RegisterModule(new FoundationAutofacModule_Standard(Assembly.GetAssembly(typeof(IpcCheckerContainerBuilder))));
            builder.RegisterModule(new FoundationAutofacModule_Framework());
            builder.RegisterModule<IpcCheckersAutofacModule>();
            // The foundation module's location and app-user-model-id providers read the command line:
            // the checker's own, as the hosts register theirs.
            builder.RegisterInstance(new Foundation.Configuration.CommandLineArguments()).As<Foundation.Configuration.ICommandLineArguments>();

            var container = builder.Build();
            Log.TraceFormat("Done building container");
            return container;
        }
        private static readonly ILog Log = LogManager.GetLogger<IpcCheckerContainerBuilder>();
    }
}
