/*
 * Registers the host's start-up services with the container. One is a singleton completion object
 * built from the initialization-completed prerequisite, so building it signals that the process is
 * ready. The other is a singleton log context provider.
 */
using BrariVan.Toolbar.Foundation.Logging;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Logging;
using GarlaTro.Magneto.UI;

namespace BrariVan.Magneto.MultiProcessHost.MetadataProviders
{
    internal sealed class MultiProcessHostInitializationMetadataProvider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            RegisterSingleton(
                context =>
                    context.Get<MagnetoPrerequisites>(WellKnownMagnetoPrerequisites.InitializationCompletedPrerequisite),
                connectionSuccess => new MultiProcessHostInitializationCompletion(connectionSuccess));

            RegisterSingleton<ILogContextProvider, LogContextProvider>();
        }
    }
}
