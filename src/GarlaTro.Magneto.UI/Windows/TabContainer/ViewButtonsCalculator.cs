/*
 * Copies a lone hosted tab's view buttons onto the container window and follows later changes to
 * them; once several tabs are hosted the window shows all view buttons. A single SerialDisposable
 * holds the single-tab subscription, so each new assignment unsubscribes the previous tab and
 * disposing the calculator removes the last one.
 */
using System.Reactive.Disposables;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// Calculates the <see cref="ViewButtons"/> value for a container from the <see cref="ViewButtons"/> value of a single hosted <see cref="IMagnetoTabComponent"/>.
    /// If more than one <see cref="IMagnetoTabComponent"/> is hosted, the container will get <see cref="ViewButtons"/> all values.
    /// </summary>
    internal class ViewButtonsCalculator : IComponentCountObserver
    {
        private readonly SerialDisposable _singleComponentSubscription = new SerialDisposable();

        public Task OnSingleComponent(
            OwnerTabContainerComponentContext containerComponentContext,
            int version,
            IMagnetoTabComponent singleComponent)
        {
            // The local function captures this call's context and version, so later changes from
            // the tab are applied under the version the single-tab period started with.
            void singleComponentOnViewButtonsChanged(object s, System.EventArgs e)
            {
                this.UpdateViewButtons(containerComponentContext, version, singleComponent.ViewButtons);
            }

            singleComponent.ViewButtonsChanged += singleComponentOnViewButtonsChanged;
            this._singleComponentSubscription.Disposable = Disposable.Create(() => singleComponent.ViewButtonsChanged -= singleComponentOnViewButtonsChanged);

            // Because the handler is attached before this initial update, a change raised in
            // between is still delivered through the handler.
            return this.UpdateViewButtons(containerComponentContext, version, singleComponent.ViewButtons);
        }

        public Task OnMultipleComponents(
            OwnerTabContainerComponentContext containerComponentContext,
            int version,
            IMagnetoTabComponent[] components)
        {
            // Replacing the disposable unsubscribes the previous single tab, since in the
            // multi-tab state the window no longer follows any one tab's buttons.
            this._singleComponentSubscription.Disposable = Disposable.Empty;
            return this.UpdateViewButtons(containerComponentContext, version, ViewButtons.All);
        }

        public void Dispose()
        {
            this._singleComponentSubscription.Dispose();
        }

        private Task UpdateViewButtons(OwnerTabContainerComponentContext containerComponentContext, int version, ViewButtons viewButtons)
        {
            return containerComponentContext.ExecuteOnUiIfNotStaleAsync(
                c => c.Window.ViewButtons = viewButtons,
                version);
        }
    }
}
