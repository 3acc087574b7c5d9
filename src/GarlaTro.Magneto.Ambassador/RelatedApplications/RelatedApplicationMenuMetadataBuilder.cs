/*
 * Describes the related-applications menu region to the shell: a factory region placed in the
 * application menu, tied to the related-applications applicability context and ordered at the
 * related-applications slot. Build adds a child declaring an IUiComponent parameter type, which
 * matches the IUiComponent the menu component factory expects as its parameter value.
 */
using System.Diagnostics.CodeAnalysis;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.UI.Contracts;

namespace GarlaTro.Magneto.Ambassador.RelatedApplications
{
    [ExcludeFromCodeCoverage]
    internal class RelatedApplicationMenuMetadataBuilder : IMetadataBuilder
    {
        public BaseMetadata Build()
        {
            ComponentMetadata metadataRegion = new RelatedApplicationMenuRegionComponentMetadataBuilder().Build();
            return metadataRegion.CloneWithChild(new ParameterTypeMetadata(typeof(IUiComponent)));
        }

        private class RelatedApplicationMenuRegionComponentMetadataBuilder : RegionBuilder<
            IRelatedApplicationsMenuComponentController,
            RelatedApplicationMenuRegionComponentMetadataBuilder>
        {
            /// <summary>
            /// The factory key is created once in a static field, so every build of this metadata
            /// uses the same key.
            /// </summary>
            private static readonly UiKey RelatedAppsApplicationMenuFactoryKey = UiKey.Create();

            public RelatedApplicationMenuRegionComponentMetadataBuilder()
            {
                AsFactory(RelatedAppsApplicationMenuFactoryKey);
                WithRegion(ApplicationMenuRegionBuilder.Key);
                // Any applicability contexts already on the builder are cleared before the
                // related-applications context is added.
                ClearApplicabilityContexts();
                WithApplicabilityContext(RelatedApplicationsMetadataContextProvider.ContextName);
                WithOrder(WellKnownApplicationMenuOrder.RelatedApplications);
            }
        }
    }
}
