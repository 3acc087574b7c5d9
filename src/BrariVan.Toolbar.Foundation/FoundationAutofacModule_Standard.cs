/*
 * An Autofac module that wires the foundation services: the toolbar context and entry-assembly
 * provider, file-system and I/O services, settings, version, sub-process, proxy, serialization,
 * logging and user-name services, and finally the scheduler group. Registrations marked
 * SingleInstance share one object per container; the others get a new object on each resolve,
 * which is Autofac's default. The constructor arguments reach the container either as registered
 * instances or as a named constructor parameter, so they must be supplied before the module is
 * loaded.
 */
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.Settings;
using GarlaTro.Contracts.Logging;
using System;
using System.Reflection;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation
{
    public class FoundationAutofacModule_Standard : ToolbarAutofacModule
    {
        private readonly Assembly _entryAssembly;
        private readonly ToolbarContext.ToolbarContext _toolbarContext;
        private readonly TimeSpan? _overrideMissionControlTimer;

        public FoundationAutofacModule_Standard(
            Assembly entryAssembly,
            ToolbarContext.ToolbarContext toolbarContext = null,
            TimeSpan? overrideMissionControlTimer = null)
        {
            _entryAssembly = entryAssembly;
            // Falls back to a new context, so the module always has an instance to register.
            _toolbarContext = toolbarContext ?? new ToolbarContext.ToolbarContext();
            _overrideMissionControlTimer = overrideMissionControlTimer;
        }

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // One context object serves all three interfaces, so anything written through a writer
            // interface is visible through IToolbarContext.
            builder
                .RegisterInstance(_toolbarContext)
                .As<IToolbarContext>()
                .As<IToolbarContextWriter>()
                .As<IWritableToolbarContext>();

            // RegisterInstance shares the one provider, which holds the assembly given to the
            // constructor, with every consumer.
            builder
                .RegisterInstance(new EntryAssemblyProvider(_entryAssembly))
                .As<IEntryAssemblyProvider>();

            builder
                .RegisterType<PathService>()
                .As<IPathService>()
                .SingleInstance();

            // No lifetime is given, so each resolve creates a new instance.
            builder
                .RegisterType<FileSystem>()
                .As<IFileSystem>();

            builder
                .RegisterType<IoRetryService>()
                .As<IIoRetryService>();

            builder
                .RegisterType<FileStorageFactory>()
                .As<IFileStorageFactory>();

            builder
                .RegisterType<NonExecutableFileOpener>()
                .As<INonExecutableFileOpener>();

            builder
                .RegisterType<SettingsProvider>()
                .As<ISettingsProvider>()
                .SingleInstance();

            builder
                .RegisterType<ToolbarVersionProvider>()
                .As<IToolbarVersionProvider>()
                .SingleInstance();

            builder
                .RegisterType<SubProcessCreator>()
                .As<ISubProcessCreator>()
                .SingleInstance();

            builder
                .RegisterType<SubProcessInitializeMarker>()
                .As<ISubProcessInitializeMarker>();

            builder
                .RegisterType<ProxyConfigurator>()
                .As<IProxyConfigurator>();

            // One instance holds the session's settings: the configurator writes them, the
            // providers' readers see them.
            builder
                .RegisterType<ProxySettingsProvider>()
                .As<IProxySettingsProvider>()
                .As<IProxySettingsCache>()
                .SingleInstance();

            builder
                .RegisterType<WebProxyFactory>()
                .As<IWebProxyFactory>();

            builder
                .RegisterType<JsonSerializer>()
                .As<IJsonSerializer>();

            builder
                .RegisterType<LogContextProvider>()
                .As<ILogContextProvider>();

            builder
                .RegisterType<ProcessAppUserModelIdProvider>()
                .As<IToolbarApplicationService>()
                .SingleInstance();

            builder
                .RegisterType<LocationProvider>()
                .As<ILocationProvider>()
                .SingleInstance();

            // Both interfaces resolve to one shared instance, so whatever state the object keeps
            // in one role is seen in the other.
            builder
                .RegisterType<UserNameProvider>()
                .As<ILoginAttemptListener>()
                .As<IUserNameProvider>()
                .SingleInstance();

            // AsImplementedInterfaces exposes the type under every interface it implements, all
            // backed by the one shared instance.
            builder
                .RegisterType<ToolbarDirectoriesProvider>()
                .AsImplementedInterfaces()
                .SingleInstance();

            RegisterScheduler(builder);
        }

        private void RegisterScheduler(ContainerBuilder builder)
        {
            // WithParameter matches the MissionControl constructor parameter by name, so renaming
            // that parameter stops the override from being supplied. When no override was given,
            // null is passed.
            builder
                .RegisterType<MissionControl>()
                .WithParameter("overrideMissionControlTimer", _overrideMissionControlTimer)
                .As<IMissionControl>()
                .SingleInstance();

            // A new scheduler is created on each resolve, while the SchedulerProvider below is
            // shared.
            builder
                .RegisterType<ToolbarScheduler>()
                .As<IToolbarScheduler>();

            builder
                .RegisterType<SchedulerProvider>()
                .As<ISchedulerProvider>()
                .SingleInstance();
        }
    }
}
