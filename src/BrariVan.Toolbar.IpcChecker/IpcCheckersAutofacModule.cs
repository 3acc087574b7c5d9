/*
 * Registers the checker services: one IpcCheckerFactory serves the host, client and combined
 * factory interfaces, and the host launcher is a single shared instance.
 */
using Autofac;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.IpcChecker.IpcChecks;

namespace BrariVan.Toolbar.IpcChecker
{
    public class IpcCheckersAutofacModule : ToolbarAutofacModule
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Because one type is registered under three interfaces with SingleInstance, resolving
            // any of them returns the same factory object.
            builder.RegisterType<IpcCheckerFactory>()
                .As<IHostIpcCheckersFactory>()
                .As<IClientIpcCheckerFactory>()
                .As<IIpcCheckersFactory>()
                .SingleInstance();

            builder.RegisterType<IpcChecksHostLauncher>()
                .As<IIpcChecksHostLauncher>()
                .SingleInstance();
        }
    }
}
