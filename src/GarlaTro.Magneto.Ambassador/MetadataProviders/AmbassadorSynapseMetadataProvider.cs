/*
 * Registers the ambassador's action host, client, service and observer types with the dependency
 * container, each with its own exception strategy, serializer, endpoint or disposal settings.
 * Consumers reach the observer through AmbassadorObserverProxy, which is registered as the
 * well-known observer prerequisite. Two providers then either bind the proxy to the real
 * SynapseAmbassadorObserver or put it into an error state, depending on whether the real
 * observer's prerequisite can be met.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GarlaTro.Application.Contracts;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.Ambassador.AmbassadorObservers;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts.Wcf;
using GarlaTro.Magneto.Ambassador.Synapse;
using GarlaTro.Magneto.Ambassador.Wcf;

namespace GarlaTro.Magneto.Ambassador.MetadataProviders
{
    [ExcludeFromCodeCoverage]
    internal sealed class AmbassadorSynapseMetadataProvider : BaseRegistrationMetadataProvider
    {
        /// <summary>
        /// Both keys are tied to this provider's type, so the real observer and its proxy get
        /// registrations of their own, separate from the shared well-known observer prerequisite.
        /// </summary>
        private static readonly Prerequisite<IAmbassadorObserver> AmbassadorObserverPrerequisite = new KeyedPrerequisite<AmbassadorSynapseMetadataProvider, IAmbassadorObserver>();
        private static readonly Prerequisite<AmbassadorObserverProxy> AmbassadorObserverProxyPrerequisite = new KeyedPrerequisite<AmbassadorSynapseMetadataProvider, AmbassadorObserverProxy>();

        protected override void Initialize()
        {
            RegisterSingleton<IAmbassador1ActionHost, AmbassadorControllerActionHost>()
                .WithDependencyOverride(WellKnownExceptionStrategies.LogRethrow)
                .WithDependencyOverride(WellKnownInfrastructurePrerequisites.DataContractXmlSerializer);

            RegisterProvider<AmbassadorClientProvider>()
                .WithDependencyOverride(WellKnownApplicationPrerequisites.SynapseEndpoint)
                .Handles<IAmbassador1Client>()
                .WithDisposingInstance();

            // The bool prerequisite is answered by asking the repository whether an
            // IAmbassador1Client can be provided.
            RegisterProvider(c => c.Get<IPrerequisiteRepository>(), pr => new PrerequisiteProvider<bool>(pr.GetIsPermittedAsync(new Prerequisite<IAmbassador1Client>())))
                .Handles<bool>(WellKnownAmbassadorPrerequisites.MissionControlConnected);

            // Observer exceptions are suppressed, whereas the action host logs and rethrows them.
            RegisterSingleton<SynapseAmbassadorObserver>()
                .WithDependencyOverride(WellKnownAmbassadorPrerequisites.AmbassadorIdPrerequisite)
                .WithDependencyOverride(WellKnownExceptionStrategies.Suppressed)
                .Handles<IAmbassadorObserver>(AmbassadorObserverPrerequisite);

            RegisterSingleton<WcfAmbassadorHostWarmUpper>()
                .WithDependencyOverride(WellKnownAmbassadorPrerequisites.AmbassadorIdPrerequisite)
                .WithDisposingInstance();

            RegisterSingleton<IMagnetoAmbassadorService, MagnetoAmbassadorService>();
            RegisterSingleton<IMagnetoAmbassadorIpcDescriptor, MagnetoAmbassadorIpcDescriptor>();

            RegisterSingleton<AmbassadorObserverProxy>()
                .Handles(AmbassadorObserverProxyPrerequisite)
                .Handles(WellKnownAmbassadorPrerequisites.AmbassadorObserver);

            // When the real observer prerequisite can be met, the proxy is given that instance.
            RegisterProvider(repository => new { Real = repository.Get(AmbassadorObserverPrerequisite), Proxy = repository.Get(AmbassadorObserverProxyPrerequisite) }, context => context.Proxy.TrySetInstance(context.Real))
                .Requires(AmbassadorObserverPrerequisite);

            // Under the negated requirement, the proxy is instead set to fail with an
            // InvalidOperationException.
            RegisterProvider(repository => new { Proxy = repository.Get(AmbassadorObserverProxyPrerequisite) }, context => context.Proxy.TrySetError(new InvalidOperationException()))
                .Requires(!AmbassadorObserverPrerequisite);

        }
    }
}
