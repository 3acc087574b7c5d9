using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity.ViewParts
{
    /// <summary>
    /// What a view part factory is asked to build parts for: the view component, its metadata and
    /// the correlation id under which the components it creates are collected.
    /// </summary>
    internal sealed class ViewPartContext
    {
        public ViewPartContext(IUiComponent viewComponent, ComponentMetadata viewMetadata, UiKey correlationId)
        {
            ViewComponent = viewComponent;
            ViewMetadata = viewMetadata;
            CorrelationId = correlationId;
        }

        public IUiComponent ViewComponent { get; }

        public ComponentMetadata ViewMetadata { get; }

        public UiKey CorrelationId { get; }
    }
}
