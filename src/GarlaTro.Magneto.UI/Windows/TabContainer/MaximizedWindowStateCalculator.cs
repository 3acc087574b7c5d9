/*
 * Sets the window's maximized state from a lone tab component and follows that component's
 * ShowMaximizedChanged event while it remains the only one. With several components, the window
 * state is not touched. Every UI update goes through the version check of
 * OwnerTabContainerComponentContext.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Threading.Tasks;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    internal class MaximizedWindowStateCalculator : IComponentCountObserver
    {
        /// <summary>
        /// Holds the current single-component event subscription. Assigning a new Disposable
        /// disposes the previous one, so at most one handler stays attached.
        /// </summary>
        private readonly SerialDisposable _singleComponentSubscription = new SerialDisposable();

        public Task OnSingleComponent(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent singleComponent)
        {
            // The handler captures the version passed in. Once the context's version moves past
            // it, later events from this component are ignored by the stale check.
            EventHandler singleComponentOnShowMaximizedChanged = (s, e) => UpdateWindowState(containerComponentContext, version, singleComponent.ShowMaximized);
            singleComponent.ShowMaximizedChanged += singleComponentOnShowMaximizedChanged;
            _singleComponentSubscription.Disposable = Disposable.Create(() => singleComponent.ShowMaximizedChanged -= singleComponentOnShowMaximizedChanged);

            return UpdateWindowState(containerComponentContext, version, singleComponent.ShowMaximized);
        }

        public Task OnMultipleComponents(OwnerTabContainerComponentContext containerComponentContext, int version, IMagnetoTabComponent[] components)
        {
            _singleComponentSubscription.Disposable = Disposable.Empty;
            // Passing null leaves WindowState unchanged; the UI call still runs and reports true
            // if the version is current.
            return UpdateWindowState(containerComponentContext, version, null);
        }

        private Task UpdateWindowState(OwnerTabContainerComponentContext containerComponentContext, int version, bool? showMaximized)
        {
            return containerComponentContext.ExecuteOnUiIfNotStaleAsync(c =>
                                                                         {
                                                                             if (showMaximized.HasValue)
                                                                             {
                                                                                 c.Window.WindowState = showMaximized.Value ? WindowState.Maximized : WindowState.Normal;
                                                                             }
                                                                         }, version);
        }

        public void Dispose()
        {
            _singleComponentSubscription.Dispose();
        }
    }
}
