// Mission control starts inside the toolbar: 093's MissionControlProcessLauncher hands the toolbar's
// execution directory to 094's InProcessMissionControlBootstrapper, which reads InProcApp.config
// there (it ships beside the library) and starts mission control's container from the module file
// it names. Under Mono MissionControlMetadataProvider's metadata can't be read (it names the UI
// prerequisites, whose static fields hold WPF types), so the start is followed up to the container
// and its failure is the one the bootstrapper reports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Core;
using GarlaTro.Core.Configuration;
using GarlaTro.Magneto;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.Integration;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// Covers reading InProcApp.config and the two ways Boot can fail: synchronously when the file
    /// is absent, and through its task when the container fails.
    /// </summary>
    public class InProcessMissionControlStartTests
    {
        /// <summary>
        /// The test host's base directory stands in as the toolbar's execution directory, so these
        /// tests expect InProcApp.config to be found there.
        /// </summary>
        private static readonly string ExecutionDirectory = AppDomain.CurrentDomain.BaseDirectory;

        // The toolbar's side as the bootstrapper takes it; the start itself calls none of it.
        private sealed class Toolbar : IDesktopShellServiceProvider
        {
            public IObservable<DesktopShellMetadataDto> GetMetadata() => throw new NotSupportedException();
            public IObservable<DesktopShellProgressDto> OnEntryPointLaunching(DesktopShellEntryPointLaunchingEventDto launchingEvent) => throw new NotSupportedException();
            public void OnEntryPointLaunched(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance) => throw new NotSupportedException();
            public void OnEntryPointLaunchFailed(DesktopShellEntryPointLaunchFailedEventDto launchFailedEvent) => throw new NotSupportedException();
            public void OnEntryPointClosed(DesktopShellEntryPointClosedEventDto closedEvent) => throw new NotSupportedException();
            public void OnOpenView(DesktopShellOpenViewEventDto openViewEvent) => throw new NotSupportedException();
            public void OnCloseView(DesktopShellCloseViewEventDto closeViewEvent) => throw new NotSupportedException();
            public Task<DesktopShellEntryPointDetailsDto> GetEntryPointDetails(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance) => throw new NotSupportedException();
            public Task CloseApplication(DesktopShellApplicationInstanceDto appInstance) => throw new NotSupportedException();
            public Task<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> GetRelatedApplications(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance) => throw new NotSupportedException();
            public Task LaunchRelatedApplication(string appKey) => throw new NotSupportedException();
            public Task WriteMissionControlLayout(string layout) => throw new NotSupportedException();
            public Task<string> ReadMissionControlLayout() => throw new NotSupportedException();
            public Task<IAmbassadorLayoutSetter> LaunchMagnetoApp(string appKey, string appInstanceId, string interopAppInstanceId, UiKey areaId, string innerLayout = null, Task legacyLayoutLoading = null) => throw new NotSupportedException();
            public Task<IAmbassadorLayoutSetter> LaunchMagnetoDotNetApp(UiKey entryPointId, string appInstanceId, string interopAppInstanceId, UiKey areaId, string bundleKey, string innerLayout = null, Task legacyLayoutLoading = null) => throw new NotSupportedException();
            /// <summary>
            /// The only member that does not throw: reading it returns null.
            /// </summary>
            public IMissionControlForAmbassador1Client SynapseClient => null;
        }

        [Fact]
        public void Mission_control_configuration_names_its_module_and_its_providers_load_the_mission_control_provider_among_them()
        {
            // Parses the configuration file directly, without booting, so this test checks only
            // what the file names.
            var configuration = new ApplicationConfigurationFactory().Create(Path.Combine(ExecutionDirectory, "InProcApp.config"));

            // Exactly one module, whose source is the module file mission control's container is
            // started from.
            Assert.Equal(new[] { "MissionControl.module.config" }, configuration.Modules.Select(m => m.Source));
            // Each module's metadata entries give provider type names, and ProviderFactory.Default
            // creates each one. The full type name of each created object is what gets compared,
            // so creating them also checks that each type loads.
            var providers = configuration.Modules.SelectMany(m => m.Metadata)
                .Select(provider => ProviderFactory.Default.Create<IMetadataProvider>(provider.TypeName).GetType().FullName)
                .ToList();
            Assert.Contains("GarlaTro.Magneto.MissionControl.MetadataProviders.MissionControlMetadataProvider", providers);
            Assert.Contains("GarlaTro.Magneto.MissionControl.MetadataProviders.AmbassadorIntegrationSynapseMetadataProvider", providers);
            Assert.Contains("GarlaTro.Magneto.MissionControl.MetadataProviders.ToolbarIntegrationSynapseMetadataProvider", providers);
        }

        [Fact]
        public void Boot_refuses_at_once_without_its_configuration_and_reports_a_container_that_fails_through_its_task()
        {
            // A fresh, uniquely named empty directory, so no configuration file can be found
            // there.
            string empty = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(empty);
            try
            {
                // Thrown by the call itself, before any task is made.
                var missing = Assert.IsType<InvalidOperationException>(Record.Exception(() =>
                {
                    new InProcessMissionControlBootstrapper().Boot(empty, new Dictionary<string, string>(), new Toolbar());
                }));
                Assert.Contains("configuration file is not found", missing.Message);
            }
            finally
            {
                // Runs in finally so the directory is removed even when an assertion fails. The
                // directory stays empty, so a non-recursive delete is enough.
                Directory.Delete(empty);
            }

            // With the real directory the configuration is found, so Boot returns a task and the
            // container's failure arrives through that task.
            var boot = new InProcessMissionControlBootstrapper().Boot(ExecutionDirectory, new Dictionary<string, string>(), new Toolbar());

            // The continuation completes whatever the outcome, so waiting on it bounds the start
            // to thirty seconds without rethrowing the fault, as waiting on boot itself would.
            Assert.True(boot.ContinueWith(_ => { }).Wait(TimeSpan.FromSeconds(30)), "mission control's start did not end");
            Assert.Equal(TaskStatus.Faulted, boot.Status);
            // Flatten removes nested AggregateException layers. Exactly one ApplicationException
            // must remain, with the container's own failure kept as its inner exception.
            var failure = Assert.IsType<ApplicationException>(boot.Exception.Flatten().InnerExceptions.Single());
            Assert.Equal("Error running mission control", failure.Message);
            Assert.NotNull(failure.InnerException);
        }
    }
}
