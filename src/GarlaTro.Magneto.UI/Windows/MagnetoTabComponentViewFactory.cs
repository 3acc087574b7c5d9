/*
 * Builds each tab view inside a task started by the context's UiTaskFactory. A WPF
 * DispatcherObject belongs to the thread that creates it, so the view lives on that factory's
 * thread. The returned task completes with the view typed as IMagnetoWindowTabComponentView.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.Controllers;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// Factory for creating instances of the IMagnetoWindowTabComponentView
    /// </summary>
    internal class MagnetoTabComponentViewFactory
                           : IFactory<ComponentContext, Task<IMagnetoWindowTabComponentView>>
    {
        public Task<IMagnetoWindowTabComponentView> Create(ComponentContext tabComponentContext)
        {
            return tabComponentContext.UiTaskFactory.StartNew(() =>
            {
                var magnetoTabComponentView = new MagnetoTabComponentView();

                return magnetoTabComponentView as IMagnetoWindowTabComponentView;
            });
        }
    }
}
