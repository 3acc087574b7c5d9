/*
 * Read-only view handed to component handlers. Per-component data comes from the UiComponentItem:
 * repository, component, key, metadata, content, parameters and controllers. The ComponentContext
 * supplies the region, the correlation id and whether a component already existed.
 */
namespace GarlaTro.UI.Modularity
{
    using GarlaTro.UI.Contracts.Modularity;
    using BrariVan.Common;
    using BrariVan.Shell.Contracts.Modularity;
    using BrariVan.Shell.Contracts.Modularity.Metadata;
    using BrariVan.Shell.Core.Modularity;

    internal sealed class UiComponentHandlerContext : IUiComponentHandlerContext
    {
        private readonly UiComponentItem _componentItem;
        private readonly ComponentContext _componentContext;

        public UiComponentHandlerContext(UiComponentItem componentItem, ComponentContext componentContext)
        {
            Guard.ArgumentIsNotNull(componentItem, nameof(componentItem));
            Guard.ArgumentIsNotNull(componentContext, nameof(componentContext));

            _componentItem = componentItem;
            _componentContext = componentContext;
        }

        public IUiRepository Repository => _componentItem.Repository;

        public IUiComponent Component => _componentItem.Component;

        public IUiComponent Region => _componentContext.Region;

        public UiKey CorrelationId => _componentContext.CorrelationId;

        public UiKey ComponentKey => _componentItem.ComponentKey;

        /// <summary>
        /// A component counts as new when the context holds no existing component.
        /// </summary>
        public bool IsNewComponent => _componentContext.ExistingComponent == null;

        public ComponentMetadata Metadata => _componentItem.Metadata;

        public bool IsRestoredFromLayout => _componentItem.IsRestoredFromLayout;

        public bool TryGetContent<TContent>(out TContent content)
            where TContent : class
        {
            return _componentItem.TryGetContent(out content);
        }

        public bool TryGetParameter<TParameter>(out TParameter parameter)
        {
            return _componentItem.TryGetParameter(out parameter);
        }

        public bool TryGetController<TController>(out TController controller)
            where TController : class
        {
            return _componentItem.TryGetController(out controller);
        }
    }
}
