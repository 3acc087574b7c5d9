/*
 * Registers the related-applications menu support: a pre-built metadata builder instance, a
 * component factory added to the set of UI component factories, and the menu component metadata
 * factory.
 */
using System.Diagnostics.CodeAnalysis;
using GarlaTro.Contracts;
using GarlaTro.Magneto.Ambassador.RelatedApplications;

namespace GarlaTro.Magneto.Ambassador.MetadataProviders
{
    /// <summary>
    /// Provides access to the metadata for the Ambassador component.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class AmbassadorRelatedApplicationsMetadataProvider : BaseRegistrationMetadataProvider
    {
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            RegisterBuilder<RelatedApplicationMenuMetadataBuilder>(
                new RelatedApplicationMenuMetadataBuilder());
            // HandlesMultiple adds this factory alongside other IUiComponentFactory registrations
            // rather than replacing them.
            RegisterSingleton<RelatedApplicationMenuComponentFactory>()
                .HandlesMultiple<GarlaTro.UI.Modularity.ComponentFactories.IUiComponentFactory>();
            RegisterSingleton<IMenuComponentMetadataFactory, MenuComponentMetadataFactory>();
        }
    }
}
