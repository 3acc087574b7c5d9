/*
 * Decides whether the container window appears in the taskbar. A lone tab component's
 * ShowInTaskbar value is used, while several components always give true. Values are read once per
 * call with no change subscription, so Dispose has nothing to release.
 */
using System.Threading.Tasks;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    internal class ShowInTaskbarCalculator : IComponentCountObserver
    {
        public Task OnSingleComponent(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent singleComponent)
        {
            return UpdateWindow(containerComponentContext, version, singleComponent.ShowInTaskbar);
        }

        public Task OnMultipleComponents(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent[] components)
        {
            return UpdateWindow(containerComponentContext, version, true);
        }

        public void Dispose()
        {}

        private Task UpdateWindow(OwnerTabContainerComponentContext containerComponentContext, int version, bool showInTaskBar)
        {
            return containerComponentContext.ExecuteOnUiIfNotStaleAsync(c => c.Window.ShowInTaskbar = showInTaskBar, version);
        }
    }
}
