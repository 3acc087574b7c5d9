using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    /// <summary>
    /// Calculates the size component properties for a container component from multiple <see cref="ISizeComponentController"/> components that it contains.
    /// </summary>
    internal class SizePropertiesCalculator : IComponentCountObserver
    {
        /// <summary>
        /// Allows OnSingleComponent to apply its sizing only once per single-tab period; after the
        /// first successful TryEnter later single-component calls return a completed task without
        /// touching the window until OnMultipleComponents replaces the latch.
        /// </summary>
        private Latch _disableLatch = new Latch();
        /// <summary>
        /// Holds the handlers attached to the current single tab; null when there is no single tab
        /// or after disposal, so it must be checked before use.
        /// </summary>
        private SizeSubscriptionToken _singleComponentSizeSubscriptionToken;

        /// <summary>
        /// Method which is called by the <see cref="CompositeComponentCountHandler"/> which this class observes when a single <see cref="ISizeComponentController"/> component is now hosted in the owning container.
        /// This method then sets the size properties of the container based on the states of the single size component (and subscribes to any required changes which will update the container properties)
        /// </summary>
        public Task OnSingleComponent(
            OwnerTabContainerComponentContext containerComponentContext,
            int version,
            IMagnetoTabComponent singleComponent)
        {
            if (!this._disableLatch.TryEnter())
            {
                // Sizing has already been applied for the current single tab.
                return ThreadingExtensions.TrueTask;
            }

            // The lambda runs on the UI thread and is skipped if a newer version has been issued
            // meanwhile, so an outdated count change cannot overwrite a newer one.
            return containerComponentContext.ExecuteOnUiIfNotStaleAsync(
                c =>
                {
                    // NaN means the tab leaves this limit unspecified, so the window keeps its
                    // current value instead of taking NaN.
                    if (!double.IsNaN(singleComponent.MinHeight))
                    {
                        c.Window.MinHeight = singleComponent.MinHeight;
                    }

                    if (!double.IsNaN(singleComponent.MinWidth))
                    {
                        c.Window.MinWidth = singleComponent.MinWidth;
                    }

                    if (!double.IsNaN(singleComponent.MaxHeight))
                    {
                        c.Window.MaxHeight = singleComponent.MaxHeight;
                    }

                    if (!double.IsNaN(singleComponent.MaxWidth))
                    {
                        c.Window.MaxWidth = singleComponent.MaxWidth;
                    }

                    // Dragging this component from a floating window will cause a resize with the content state; therefore avoid changing the size if there is such a state
                    if (containerComponentContext.ContainerComponent.OriginalContentState == null)
                    {
                        // Remote client windows keep their own height and width; only the min and
                        // max limits above are copied to them.
                        if (!double.IsNaN(singleComponent.Height) && !c.Window.IsRemoteClient)
                        {
                            c.Window.Height = singleComponent.Height;
                        }

                        if (!double.IsNaN(singleComponent.Width) && !c.Window.IsRemoteClient)
                        {
                            c.Window.Width = singleComponent.Width;
                        }
                    }

                    // Detach handlers from any previous single tab before attaching new ones,
                    // otherwise two tabs could both drive the window size.
                    this.DisposeSingleComponentSubscription();

                    // Each handler captures this version, so events raised after a newer count
                    // change are dropped as stale.
                    EventHandler<PropertyChangedEventArgs<Size>> sizeChangedHandler = (s, e) => this.OnSingleComponentSizeChanged(containerComponentContext, version, e.NewValue);
                    EventHandler<PropertyChangedEventArgs<Size>> minSizeChangedHandler = (s, e) => this.OnSingleComponentMinSizeChanged(containerComponentContext, version, e.NewValue);
                    EventHandler<PropertyChangedEventArgs<Size>> maxSizeChangedHandler = (s, e) => this.OnSingleComponentMaxSizeChanged(containerComponentContext, version, e.NewValue);

                    singleComponent.SizeChanged += sizeChangedHandler;
                    singleComponent.MinSizeChanged += minSizeChangedHandler;
                    singleComponent.MaxSizeChanged += maxSizeChangedHandler;

                    // Keeps the three removal actions together so they can all be undone together,
                    // or each emptied on its own when its handler finds itself stale.
                    this._singleComponentSizeSubscriptionToken = new SizeSubscriptionToken(
                        () => singleComponent.SizeChanged -= sizeChangedHandler,
                        () => singleComponent.MinSizeChanged -= minSizeChangedHandler,
                        () => singleComponent.MaxSizeChanged -= maxSizeChangedHandler);
                },
                version);
        }

        /// <summary>
        /// Method which is called by the <see cref="CompositeComponentCountHandler"/> which this class observes when multiple <see cref="ISizeComponentController"/> components are now hosted in the owning container.
        /// This method then resets the container size properties to the calculated min and max sizes of the owning container which will respect the size properties of all hosted <see cref="ISizeComponentController"/>.
        /// </summary>
        public Task OnMultipleComponents(
            OwnerTabContainerComponentContext containerComponentContext,
            int version,
            IMagnetoTabComponent[] components)
        {
            // Done before scheduling, off the UI thread, so a size event from the former single
            // tab cannot land after the combined limits are set.
            this.DisposeSingleComponentSubscription();
            this._disableLatch = new Latch();

            return containerComponentContext.ExecuteOnUiIfNotStaleAsync(
                c =>
                {
                    c.Window.MinHeight = components.Max(x => x.MinHeight);
                    c.Window.MinWidth = components.Max(x => x.MinWidth);
                    c.Window.MaxHeight = double.PositiveInfinity;
                    c.Window.MaxWidth = double.PositiveInfinity;
                },
                version);
        }

        public void Dispose()
        {
            this.DisposeSingleComponentSubscription();
        }

        /// <summary>
        /// Wraps the three event unsubscriptions in separate SerialDisposables so each can be
        /// released independently.
        /// </summary>
        private class SizeSubscriptionToken : IDisposable
        {
            private readonly SerialDisposable _sizeSubscriptionToken = new SerialDisposable();
            private readonly SerialDisposable _minSizeSubscriptionToken = new SerialDisposable();
            private readonly SerialDisposable _maxSizeSubscriptionToken = new SerialDisposable();

            public SizeSubscriptionToken(Action sizeSubscriptionDispose, Action minSizeSubscriptionDispose, Action maxSizeSubscriptionDispose)
            {
                this._sizeSubscriptionToken.Disposable = Disposable.Create(sizeSubscriptionDispose);
                this._minSizeSubscriptionToken.Disposable = Disposable.Create(minSizeSubscriptionDispose);
                this._maxSizeSubscriptionToken.Disposable = Disposable.Create(maxSizeSubscriptionDispose);
            }

            public void EmptySizeToken()
            {
                // Assigning Empty disposes the previous disposable held by the SerialDisposable,
                // which runs the unsubscribe action.
                this._sizeSubscriptionToken.Disposable = Disposable.Empty;
            }

            public void EmptyMinSizeToken()
            {
                this._minSizeSubscriptionToken.Disposable = Disposable.Empty;
            }

            public void EmptyMaxSizeToken()
            {
                this._maxSizeSubscriptionToken.Disposable = Disposable.Empty;
            }

            public void Dispose()
            {
                this._sizeSubscriptionToken.Dispose();
                this._minSizeSubscriptionToken.Dispose();
                this._maxSizeSubscriptionToken.Dispose();
            }
        }

        /// <summary>
        /// Shared body of the three single-tab change handlers; NaN components of the new size are
        /// skipped, and a stale result releases only the matching subscription through
        /// staleHandler.
        /// </summary>
        private static void OnSingleComponentSizePropertyChanged(
            Action<IMagnetoWindowComponent, double> widthSetter,
            Action<IMagnetoWindowComponent, double> heightSetter,
            Action staleHandler,
            OwnerTabContainerComponentContext containerComponentContext,
            int version,
            Size newValue)
        {
            // Need to use the background task factory to schedule a continuation so that the continuation will not occur on the source thread
            containerComponentContext.ExecuteOnUiIfNotStaleAsync(
                c =>
                {
                    if (!double.IsNaN(newValue.Height))
                    {
                        heightSetter.Invoke(c, newValue.Height);
                    }

                    if (!double.IsNaN(newValue.Width))
                    {
                        widthSetter.Invoke(c, newValue.Width);
                    }
                },
                version)
                .ContinueSynchronouslyWith(
                    wasNotStaleTask =>
                    {
                        // Need to reset subscriptions after this outside of the UI thread
                        if (!wasNotStaleTask.Result)
                        {
                            // Runs on the background scheduler, not the source or UI thread.
                            staleHandler.Invoke();
                        }
                    },
                    containerComponentContext.BackgroundTaskFactory.Scheduler);
        }

        private void OnSingleComponentMaxSizeChanged(
            OwnerTabContainerComponentContext containerComponentContext,
            int version,
            Size newValue)
        {
            OnSingleComponentSizePropertyChanged(
                (c, v) => c.Window.MaxWidth = v,
                (c, v) => c.Window.MaxHeight = v,
                () => this._singleComponentSizeSubscriptionToken.EmptyMaxSizeToken(), // If the container component is stale, empty the max size subscription
                containerComponentContext,
                version,
                newValue);
        }

        private void OnSingleComponentMinSizeChanged(
            OwnerTabContainerComponentContext containerComponentContext,
            int version,
            Size newValue)
        {
            OnSingleComponentSizePropertyChanged(
                (c, v) => c.Window.MinWidth = v,
                (c, v) => c.Window.MinHeight = v,
                () => this._singleComponentSizeSubscriptionToken.EmptyMinSizeToken(), // If the container component is stale, empty the min size subscription.
                containerComponentContext,
                version,
                newValue);
        }

        private void OnSingleComponentSizeChanged(
            OwnerTabContainerComponentContext containerComponentContext,
            int version,
            Size newValue)
        {
            OnSingleComponentSizePropertyChanged(
                (c, v) => c.Window.Width = v,
                (c, v) => c.Window.Height = v,
                () => this._singleComponentSizeSubscriptionToken.EmptySizeToken(), // If the container component is stale, empty the size subscription.
                containerComponentContext,
                version,
                newValue);
        }

        private void DisposeSingleComponentSubscription()
        {
            if (this._singleComponentSizeSubscriptionToken != null)
            {
                this._singleComponentSizeSubscriptionToken.Dispose();
                this._singleComponentSizeSubscriptionToken = null;
            }
        }
    }
}
