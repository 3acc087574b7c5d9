/*
 * Registers the toolbar's foundation services with an Autofac container. After the base module's
 * registrations, it maps each service interface to its implementation, adds a prebuilt provider
 * for the entry assembly, and registers the scheduler types. Path, settings, version, sub-process
 * creation and mission control are single instances shared across the container. The rest use
 * Autofac's default of a new instance per resolve. The optional timer override given to the
 * constructor reaches MissionControl as a named constructor parameter.
 */
using System.Reflection;
using Autofac;
using BrariVan.Toolbar.Foundation.DotNetFrameworkDetection;
using BrariVan.Toolbar.Foundation.EventLog;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Processes;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.Settings;
using GarlaTro.Contracts.Logging;

namespace BrariVan.Toolbar.Foundation
{
	public class FoundationAutofacModule : ToolbarAutofacModule
	{
		private readonly Assembly _entryAssembly;
		/// <summary>
		/// May be null; it is passed on unchanged, so MissionControl then receives null.
		/// </summary>
		private readonly System.TimeSpan? _overrideMissionControlTimer;

		public FoundationAutofacModule(
			Assembly entryAssembly,
			System.TimeSpan? overrideMissionControlTimer)
	    {
			this._entryAssembly = entryAssembly;
		    this._overrideMissionControlTimer = overrideMissionControlTimer;
	    }

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            
            // Registered as a prebuilt instance, so every resolve gets this same provider for the
            // constructor's assembly.
            builder.RegisterInstance(new EntryAssemblyProvider(_entryAssembly))
                .As<IEntryAssemblyProvider>();

            builder.RegisterType<PathService>()
                .As<IPathService>()
                .SingleInstance();

            builder.RegisterType<FileSystem>()
                .As<IFileSystem>();

            builder.RegisterType<IoRetryService>()
                .As<IIoRetryService>();

            builder.RegisterType<FileStorageFactory>()
                .As<IFileStorageFactory>();

            // Settings
            builder.RegisterType<SettingsProvider>()
                .As<ISettingsProvider>()
                .SingleInstance();

            builder.RegisterType<ToolbarVersionProvider>()
                .As<IToolbarVersionProvider>()
                .SingleInstance();

            builder.RegisterType<ProxyConfigurator>()
                .As<IProxyConfigurator>();

            // Processes
            builder.RegisterType<SubProcessCreator>()
                .As<ISubProcessCreator>()
                .SingleInstance();

            builder.RegisterType<SubProcessInitializeMarker>()
                .As<ISubProcessInitializeMarker>();

            // Framework
            builder.RegisterType<DetectDotNetFrameworks>()
                .As<IDetectDotNetFrameworks>();
            
            builder.RegisterType<EventLogExporter>()
                .As<IEventLogExporter>();

            builder.RegisterType<JsonSerializer>()
                .As<IJsonSerializer>();

            builder.RegisterType<LogContextProvider>()
                .As<ILogContextProvider>();

            RegisterScheduler(builder);
		}

	    private void RegisterScheduler(ContainerBuilder builder)
	    {
			// The parameter is matched by name, so renaming MissionControl's
			// overrideMissionControlTimer constructor parameter would stop this value from
			// reaching it.
			builder.RegisterType<MissionControl>()
				.WithParameter("overrideMissionControlTimer", _overrideMissionControlTimer)
                .As<IMissionControl>()
                .SingleInstance();

		    builder.RegisterType<ToolbarScheduler>()
			    .As<IToolbarScheduler>();
	    }
	}
}
