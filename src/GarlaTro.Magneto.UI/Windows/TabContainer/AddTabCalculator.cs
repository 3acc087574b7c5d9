using System.Threading.Tasks;
using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// A window with a single tab shows the new-tab button of that tab's tab region itself (the
    /// region's add-tab command, or none when the tab sits in no such region); with several tabs
    /// each tab region shows its own button and the window none.
    /// </summary>
    internal class AddTabCalculator : IComponentCountObserver
    {
        public Task OnSingleComponent(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent singleComponent)
        {
            var region = singleComponent.Container as IAddTabCommandComponentController;
            return UpdateWindow(containerComponentContext, version, region?.AddTabCommand);
        }

        public Task OnMultipleComponents(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent[] components)
        {
            return UpdateWindow(containerComponentContext, version, null);
        }

        public void Dispose()
        {}

        private Task UpdateWindow(OwnerTabContainerComponentContext containerComponentContext, int version, System.Windows.Input.ICommand addTabCommand)
        {
            return containerComponentContext.ExecuteOnUiIfNotStaleAsync(c => c.Window.AddTabCommand = addTabCommand, version);
        }
    }
}
