/*
 * Wires up the Ambassador integration over Synapse in a registration container. Initialize
 * registers embedded resources as answers to the Synapse sandbox prerequisites, the Ambassador 1
 * controller adapter and action host, and a bool prerequisite that reports whether the Ambassador
 * 1 client is permitted. It then registers one SynapseAmbassadorFactory singleton under several
 * interfaces, given a two-minute connection timeout.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Infrastructure.Contracts.Threading;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.Properties;
using GarlaTro.Magneto.MissionControl.Synapse.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Synapse.AmbassadorIntegration.Version1;
using GarlaTro.Magneto.MissionControl.UI;
using GarlaTro.Synapse.Sandbox.Contracts;

namespace GarlaTro.Magneto.MissionControl.MetadataProviders
{
    /// <summary>
    ///     Provides the metadatas for the Ambassador integration using Synapse.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class AmbassadorIntegrationSynapseMetadataProvider : BaseRegistrationMetadataProvider
    {
        /// <summary>
        /// Passed to SynapseAmbassadorFactory through a TimeoutTaskFactoryPrerequisite override, so
        /// connection waits after process start are limited to two minutes.
        /// </summary>
        private readonly TimeSpan _ambassadorConnectionTimeOutAfterProcessStart = TimeSpan.FromMinutes(2);

        protected override void Initialize()
        {
            // register Synapse setup prerequisites

            RegisterSingleton(() => Resources.AmbassadorServiceMap)
                .Handles(WellKnownSynapseSandboxPrerequisites.ServiceMapXml);

            // The Ambassador and toolbar resources are registered against the same two
            // prerequisite keys, ServiceMapXml and MetadataRepositoryXml, so each key has two
            // registered answers.
            RegisterSingleton(() => Resources.AmbassadorMetadataRepository)
                .Handles(WellKnownSynapseSandboxPrerequisites.MetadataRepositoryXml);

            RegisterSingleton(() => Resources.ToolbarServiceMap)
                .Handles(WellKnownSynapseSandboxPrerequisites.ServiceMapXml);

            RegisterSingleton(() => Resources.ToolbarMetadataRepository)
                .Handles(WellKnownSynapseSandboxPrerequisites.MetadataRepositoryXml);

            // register Ambassador1 SynapseController adapter

            RegisterFactory<IAmbassador1Proxy, IAmbassadorController, AmbassadorController1Adapter>()
                .WithDependencyOverride(WellKnownInfrastructurePrerequisites.DataContractXmlSerializer);

            // register Ambassador 1 Action Host

            RegisterSingleton<IMissionControlForAmbassador1ActionHost, MissionControlForAmbassador1ActionHost>();

            // register Synapse setup prerequisites

            var provider = RegisterProvider<IPrerequisiteRepository, PrerequisiteProvider<bool>>(c => c.Get<IPrerequisiteRepository>(),
                c => new PrerequisiteProvider<bool>(
                    c.GetIsPermittedAsync(new Prerequisite<IMissionControlForAmbassador1Client>())));

            // The bool comes from asking the prerequisite repository, through GetIsPermittedAsync,
            // whether the IMissionControlForAmbassador1Client prerequisite is permitted.
            provider.Handles<bool>(WellKnownMissionControlPrerequisites.MissionControlForAmbassadorSynapseClientInitialized);

            // register ambassador implementation factory

            RegisterSingleton<SynapseAmbassadorFactory>()
                .WithDependencyOverride(new TimeoutTaskFactoryPrerequisite(_ambassadorConnectionTimeOutAfterProcessStart))
                .Handles<IAmbassadorFactory>()
                .HandlesMultiple<IApplicationObserver>()
                .HandlesMultiple<IMissionControlEntryPointInstanceProgressObserverFactory>()
                .Handles<IAmbassadorHostObserver>();
        }
    }
}
