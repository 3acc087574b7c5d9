/*
 * Registers application prerequisites that come from settings or from other prerequisites. The
 * endpoint and environment values are read through settings providers, and the environment value
 * feeds an environment permission provider. A single initialization summary provider is built from
 * the per-component initialization results and answers two prerequisites.
 */
using BrariVan.Common;
using GarlaTro.Application.Contracts;
using GarlaTro.Application.Contracts.Settings;
using GarlaTro.Application.Providers;
using GarlaTro.Application.Settings;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core;

namespace GarlaTro.Application.MetadataProviders
{
    /// <summary>
    ///     Class <see cref="ApplicationMetadataProvider" /> is used for configuring application related components.
    /// </summary>
    internal sealed class ApplicationMetadataProvider : BaseRegistrationMetadataProvider
    {
        /// <summary>
        ///     Method Initialize configures application components registrations.
        /// </summary>
        protected override void Initialize()
        {
            Register(repository => repository.GetProvider(
                new SettingsValuePrerequisite<string>(
                    new StringSettingsKey("synapse.endpoint"))), provider => provider.Get())
                .Handles(WellKnownApplicationPrerequisites.SynapseEndpoint);

            // The value is upper-cased with the invariant culture, so a setting of "dev" is handed
            // out as "DEV".
            RegisterSingleton(repository => repository.GetProvider(
                new SettingsValuePrerequisite<string>(
                    new StringSettingsKey("environment", string.Empty))), provider => provider.Get().ToUpperInvariant())
                .Handles(WellKnownApplicationPrerequisites.Environment);

            // This uses the upper-cased Environment value registered just above, not the raw
            // setting.
            RegisterProvider(rep => rep.Get(WellKnownApplicationPrerequisites.Environment), env => new EnvironmentPermissionProvider(env))
                .Handles<bool>(EnvironmentPermission.ProviderKey);

            // The anonymous object gathers both inputs so the factory receives them together.
            // Component summaries are combined with ToMultipleByOr, and one provider instance
            // handles both prerequisites.
            RegisterProvider(repository => new
            {
                Repository = repository.Get(WellKnownCorePrerequisites.Repository),
                ComponentSummaries = repository.Get(WellKnownApplicationPrerequisites.ApplicationComponentInitialization.ToMultipleByOr())
            }, context => new ApplicationInitializationSummaryProvider(context.ComponentSummaries, context.Repository.GetIsPermitted(WellKnownApplicationPrerequisites.ApplicationComponentInitialization)))
                .Handles(WellKnownApplicationPrerequisites.ApplicationInitializationSummary)
                .Handles(WellKnownApplicationPrerequisites.ApplicationInitialization);
        }
    }
}
