/*
 * Pairs a tab's UI component with its visibility controller, which is looked up once when the
 * context is built so later readers can use the stored reference.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts
{
    internal sealed class TabBuildContext
    {
        private readonly IVisibilityController _visibilityController;

        public TabBuildContext(IUiComponent tabUiComponent)
        {
            TabUiComponent = tabUiComponent;
            // Guard.IsTrue receives the result of the lookup, so a component that has no
            // visibility controller is reported here, before the context is used.
            Guard.IsTrue(
                tabUiComponent.TryGetController(out _visibilityController),
                "Cannot find visibility controller for tab");
        }

        public IUiComponent TabUiComponent { get; private set; }

        public IVisibilityController VisibilityController => _visibilityController;
    }
}
