/*
 * Applies the injected window strategy to a newly created component, using the context's UI task
 * factory. The component must expose both an IWindow controller and an
 * IWindowStrategyControllerPart, and a region must resolve; if any of these is absent, the task
 * completes without doing anything. The strategy gets the component, region, window, repository,
 * region window and strategy part together in one WindowStrategyContext.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Windows;
using GarlaTro.UI.Windows.Strategies;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public sealed class ApplyWindowStrategyComponentPartBuilder : IPostCreateComponentStep
    {
        private readonly IWindowStrategy _windowStrategy;

        public ApplyWindowStrategyComponentPartBuilder(IWindowStrategy windowStrategy)
        {
            _windowStrategy = windowStrategy;
        }

        public Task ExecuteAsync(ComponentContext context, IUiComponent component)
        {
            return context.UiTaskFactory.StartNew(() => ApplyWindowStrategy(context, component));
        }

        private void ApplyWindowStrategy(ComponentContext context, IUiComponent component)
        {
            IWindow window;
            if (!component.TryGetController(out window))
            {
                return;
            }

            IWindowStrategyControllerPart windowStrategyPart;
            if (!component.TryGetController(out windowStrategyPart))
            {
                return;
            }

            IUiComponent region;
            // The region key from the context metadata is tried first, and the component's own
            // region key is the fallback.
            if (!context.Repository.TryResolveController(context.Metadata.RegionKey, out region) &&
                !context.Repository.TryResolveController(component.RegionKey, out region))
            {
                return;
            }

            IWindow regionWindow;
            context.Repository.TryResolveControllerInTree(region.ComponentKey, out regionWindow);
            var strategyContext = new WindowStrategyContext(component, region, window, context.Repository,
                regionWindow, windowStrategyPart);
            _windowStrategy.Apply(strategyContext);
        }
    }
}
