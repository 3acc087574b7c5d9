using System.Threading.Tasks;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// A window moves with its magnetism group only while it holds a single tab that allows group
    /// moving; a window with several tabs never does.
    /// </summary>
    internal class GroupMovingEnabledCalculator : IComponentCountObserver
    {
        public Task OnSingleComponent(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent singleComponent)
        {
            return UpdateWindow(containerComponentContext, version, singleComponent.IsGroupMovingEnabled);
        }

        public Task OnMultipleComponents(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent[] components)
        {
            return UpdateWindow(containerComponentContext, version, false);
        }

        /// <summary>
        /// A tab's IsGroupMovingEnabled is fixed once the tab is built, so no event is followed.
        /// </summary>
        public void Dispose()
        {}

        private Task UpdateWindow(OwnerTabContainerComponentContext containerComponentContext, int version, bool isGroupMovingEnabled)
        {
            return containerComponentContext.ExecuteOnUiIfNotStaleAsync(c => c.Window.IsGroupMovingEnabled = isGroupMovingEnabled, version);
        }
    }
}
