using System.Threading.Tasks;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ValidationRules;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    ///	<summary>
    ///     	Represents an <see cref="IUiComponentFactory" /> that creates a <see cref="IUiComponent" /> instance from a <see cref="GarlaTro.UI.Modularity.ComponentContext.Region" />.
    ///     </summary>
    /// <typeparam name="TRegion"> Specifies the type of the <see cref="GarlaTro.UI.Modularity.ComponentContext.Region" />. </typeparam>
    /// <typeparam name="TController"> Specifies the type of the <see cref="IController" />. </typeparam>
    public sealed class OmitRegionComponentFactory<TRegion, TController> : BaseUiComponentFactory
        where TRegion : class, IUiComponent
        where TController : class, IController
    {
        /// <summary>
        /// An empty key is passed to the region rule instead of a specific region key.
        /// </summary>
        public OmitRegionComponentFactory() : this(UiKey.Empty)
        {}

        public OmitRegionComponentFactory(UiKey regionKey) : base(GetValidationRules(regionKey))
        {}

        #region Overrides of BaseSyncComponentFactory

        protected override Task<IUiComponent> CreateComponentAsync(ComponentContext context)
        {
            // No new component is created: an existing component takes precedence, otherwise the
            // region itself becomes the component.
            return  ThreadingExtensions.FromValue(context.ExistingComponent ?? context.Region);
        }

        private static IMetadataValidationRule[] GetValidationRules(UiKey regionKey)
        {
            // Requires a region of TRegion, children metadata and a TController rule given false.
            return new IMetadataValidationRule[]
            {
                new RegionValidationRule<TRegion>(regionKey),
                new MetadataValidationRule(typeof(ChildrenMetadata)),
                new ControllerValidationRule<TController>(false),
            };
        }

        #endregion
    }
}
