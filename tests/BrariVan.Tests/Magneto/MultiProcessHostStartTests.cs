// The Magneto multi-process host (090) starts its container from its own .config: the module
// files it names list the metadata providers, as BaseApplication hands them to the bootstrapper.
// The WPF application itself does not run under Mono, so the start is followed from the
// configuration on, with the application provider BaseApplication puts in front.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts;
using GarlaTro.Application.MetadataProviders;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Configuration;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core;
using GarlaTro.Core.Configuration;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using BrariVan.Tests.GarlaTro;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    public class MultiProcessHostStartTests
    {
        /// <summary>
        /// Command-line settings served from a fixed dictionary; standard input always reads as
        /// empty.
        /// </summary>
        private sealed class GivenCommandLine : ICommandLineSettings
        {
            private readonly Dictionary<string, string> _values;

            public GivenCommandLine(Dictionary<string, string> values)
            {
                _values = values;
            }

            public bool TryGetParameterValue(string key, out string value) => _values.TryGetValue(key, out value);

            /// <summary>
            /// Returns the dictionary itself, not a copy.
            /// </summary>
            public IDictionary<string, string> GetParameterValues() => _values;

            public string GetStdInInput() => string.Empty;
        }

        // The host lists every provider that builds, for Windows. These need WPF at run time, which
        // Mono lacks, so the tests leave them out of the configuration they read:
        private static readonly Dictionary<string, string> NeedWpf = new Dictionary<string, string>
        {
            { "GarlaTro.Infrastructure.MetadataProviders.InfrastructureUiMetadataProvider", "its print preview view is built over DocumentViewer, a PresentationFramework type" },
            { "GarlaTro.UI.UiCoreMetadataProvider", "its registrations use PresentationCore and PresentationFramework types" },
            { "GarlaTro.UI.OverrideDefaultControlStylesMetadataProvider", "its metadata names the UI prerequisites, whose static fields hold PresentationCore types" },
            { "GarlaTro.Preferences.Storages.PreferencesStoragesMetadataProvider", "its metadata names the UI prerequisites, whose static fields hold PresentationCore types" },
            { "GarlaTro.Magneto.UI.MagnetoUiMetadataProvider", "its region builders keep icon prerequisites of a PresentationCore type" },
            { "GarlaTro.Magneto.UI.MagnetoUiServicesMetadataProvider", "its message box builder keeps a callback of a PresentationFramework type" },
            { "GarlaTro.Magneto.Ambassador.MetadataProviders.AmbassadorMetadataProvider", "its metadata names the UI prerequisites, whose static fields hold PresentationCore types" },
            { "GarlaTro.Magneto.Ambassador.MetadataProviders.AmbassadorRelatedApplicationsMetadataProvider", "its menu builders keep an icon prerequisite of a PresentationCore type" },
        };

        /// <summary>
        /// Keeps the parsed configuration's source and replaces each module with a filtered view.
        /// The module list is built once, in the constructor.
        /// </summary>
        private sealed class ConfigurationWithoutWpf : IApplicationConfiguration
        {
            public ConfigurationWithoutWpf(IApplicationConfiguration configuration)
            {
                Source = configuration.Source;
                Modules = configuration.Modules.Select(m => (IModuleConfiguration)new ModuleWithoutWpf(m)).ToList();
            }

            public string Source { get; }

            public IList<IModuleConfiguration> Modules { get; }
        }

        private sealed class ModuleWithoutWpf : IModuleConfiguration
        {
            private readonly IModuleConfiguration _module;

            public ModuleWithoutWpf(IModuleConfiguration module)
            {
                _module = module;
            }

            public string Source => _module.Source;

            /// <summary>
            /// Provider type names may be assembly-qualified, so only the part before the first
            /// comma, trimmed, is looked up in NeedWpf. For example,
            /// "GarlaTro.UI.UiCoreMetadataProvider, X" becomes "GarlaTro.UI.UiCoreMetadataProvider"
            /// and is dropped.
            /// </summary>
            public IEnumerable<IProviderConfiguration> Metadata => _module.Metadata.Where(p => !NeedWpf.ContainsKey(p.TypeName.Split(',')[0].Trim()));

            /// <summary>
            /// Contexts and interceptors pass through unfiltered.
            /// </summary>
            public IEnumerable<IContextConfiguration> Contexts => _module.Contexts;

            public IEnumerable<IInterceptorConfiguration> Interceptors => _module.Interceptors;
        }

        private static IApplicationConfiguration HostConfiguration()
        {
            // The host's .config is expected beside the test assembly, in the base directory.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            return new ConfigurationWithoutWpf(new ApplicationConfigurationFactory().Create(Path.Combine(dir, "BrariVan.Magneto.MultiProcessHost.exe.config")));
        }

        [Fact]
        public void Host_configuration_names_its_modules_and_every_provider_and_context_loads()
        {
            var configuration = HostConfiguration();

            // The modules must appear in exactly this order.
            Assert.Equal(new[] { "GarlaTro.module.config", "Magneto.module.config", "RemoteTabs.module.config", "MultiProcessHost.module.config" },
                configuration.Modules.Select(m => m.Source));
            foreach (var provider in configuration.Modules.SelectMany(m => m.Metadata))
            {
                // Each provider left after filtering must be created through the default factory.
                Assert.NotNull(ProviderFactory.Default.Create<IMetadataProvider>(provider.TypeName));
            }

            var remoteTabs = configuration.Modules.Single(m => m.Source == "RemoteTabs.module.config");
            // With throwOnError set to true, Type.GetType throws if the context type cannot be
            // loaded, and that fails the test.
            Assert.Equal("GarlaTro.Magneto.RemoteTabs.Host.Metadata.MultiProcessTabsContextProvider",
                Type.GetType(remoteTabs.Contexts.Single().TypeName, true).FullName);
        }

        [Fact]
        public void Host_container_starts_from_its_configuration_and_serves_the_ipc_descriptor_with_the_given_send_timeout()
        {
            // One recording strategy fills every exception handling slot, so errors from any part
            // of the start land in strategy.Errors.
            var strategy = new ApplicationStartTests.RecordingStrategy();
            // A magneto.sendTimeout of 5 is expected to become a five-second send timeout on the
            // IPC binding.
            var commandLine = new GivenCommandLine(new Dictionary<string, string> { { "magneto.sendTimeout", "5" } });
            // The application's metadata provider gets fixed values, a null URI prerequisite and
            // the command line above.
            var application = new ApplicationConfigurationMetadataProvider("Log",
                new ValuePrerequisite<string>("DesktopShell"), new ValuePrerequisite<string>("DesktopShell"),
                new ValuePrerequisite<string>("1.0.0.0"), new ValuePrerequisite<string>("Autobahn"),
                new ValuePrerequisite<Uri>(null), new ValuePrerequisite<string>("Night"), commandLine,
                new ValuePrerequisite<IExceptionHandlingStrategy>(strategy),
                new ValuePrerequisite<IExceptionHandlingStrategy>(strategy),
                new ValuePrerequisite<IExceptionHandlingStrategy>(strategy));

            var run = new PrerequisiteRepositoryBootstrapper(strategy, strategy, TaskScheduler.Default)
                .RunAsync(new[] { HostConfiguration() }, application);
            // Twenty seconds bounds the start, and Result is read only after Wait succeeds.
            Assert.True(run.Wait(TimeSpan.FromSeconds(20)), "the host's container did not start");

            var descriptor = run.Result.GetValue(new Prerequisite<IIpcDescriptor>());
            Assert.Equal(TimeSpan.FromSeconds(5), descriptor.Binding.SendTimeout);
            // Errors is read under a lock on itself, since the start ran in tasks on the default
            // scheduler.
            lock (strategy.Errors)
            {
                Assert.Empty(strategy.Errors);
            }
        }
    }
}
