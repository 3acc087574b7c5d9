/*
 * Registers Synapse sandbox prerequisites: ambassador and toolbar XML resources, the mission
 * control action host, and the toolbar proxy provider.
 */
using System.Diagnostics.CodeAnalysis;
using GarlaTro.Contracts;
using GarlaTro.Magneto.MissionControl.Synapse.ToolbarIntegration;
using GarlaTro.Synapse.Sandbox.Contracts;

namespace GarlaTro.Magneto.MissionControl.MetadataProviders
{
    [ExcludeFromCodeCoverage]
    internal sealed class ToolbarIntegrationSynapseMetadataProvider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            // The ambassador and toolbar resources are registered against the same two
            // prerequisite keys, so each key, ServiceMapXml and MetadataRepositoryXml, is handled
            // by two singletons.
            RegisterSingleton(() => Properties.Resources.AmbassadorServiceMap)
                .Handles(WellKnownSynapseSandboxPrerequisites.ServiceMapXml);

            RegisterSingleton(() => Properties.Resources.AmbassadorMetadataRepository)
                .Handles(WellKnownSynapseSandboxPrerequisites.MetadataRepositoryXml);

            RegisterSingleton(() => Properties.Resources.ToolbarServiceMap)
                .Handles(WellKnownSynapseSandboxPrerequisites.ServiceMapXml);

            RegisterSingleton(() => Properties.Resources.ToolbarMetadataRepository)
                .Handles(WellKnownSynapseSandboxPrerequisites.MetadataRepositoryXml);

            RegisterSingleton<IMissionControl1ActionHost, MissionControl1ActionHost>();

            // The provider gets the application's Synapse endpoint prerequisite as a dependency
            // override.
            RegisterProvider<Toolbar1ProxyProvider>()
                .WithDependencyOverride(Application.Contracts.WellKnownApplicationPrerequisites.SynapseEndpoint)
                .WithDisposingInstance();
        }
    }
}
