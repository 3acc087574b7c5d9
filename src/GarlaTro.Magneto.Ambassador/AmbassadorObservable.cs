/*
 * Reports UI components opened under the desktop or work-area root region to the Ambassador
 * observer, then tracks their destruction to report closing. Components under other roots, or with
 * no root region, finish at once with TrueTask. The open report and the Destroyed subscription
 * both run on the supplied task factory's scheduler, in that order. The destroy handler
 * unsubscribes itself before reporting the close.
 */
using System;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;

using GarlaTro.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

using static BrariVan.Common.Extensions.ThreadingExtensions;

namespace GarlaTro.Magneto.Ambassador
{
    internal sealed class AmbassadorObservable : IUiComponentHandler
    {
        private readonly IAmbassadorObserver _observer;
        private readonly TaskFactory _taskFactory;

        public AmbassadorObservable(IAmbassadorObserver observer, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(observer, nameof(observer));
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));

            _observer = observer;
            _taskFactory = taskFactory;
        }

        public Task HandleAsync(IUiComponentHandlerContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            if (context.Repository.TryGetRootRegion(context.ComponentKey, out IUiComponent component))
            {
                // Only these two root regions are reported; every other component passes through
                // untouched.
                if (component.ComponentKey == DesktopRegionBuilder.Key
                    || component.ComponentKey == WorkAreaRegionBuilder.Key)
                {
                    return ProcessOpenComponentAsync(context);
                }
            }

            return TrueTask;
        }

        private static IAmbassadorComponentDescriptor CreateComponentDescriptor(IUiComponentHandlerContext context)
        {
            // The return value is ignored. If no root region is found, the descriptor carries
            // UiKey.Empty as its root key.
            context.Repository.TryGetRootRegion(context.ComponentKey, out IUiComponent rootRegionLink);

            return new AmbassadorComponentDescriptor(
                context.ComponentKey,
                context.Metadata.FactoryKey,
                context.Component.RegionKey,
                context.Metadata.RegionKey,
                context.CorrelationId,
                rootRegionLink?.ComponentKey ?? UiKey.Empty,
                context.IsRestoredFromLayout);
        }

        private Task ProcessOpenComponentAsync(IUiComponentHandlerContext context)
        {
            // Notify the Ambassador service that the component was opened
            // This wiring has to be done inside the UI thread
            return _taskFactory
                .StartNew(() =>
                {
                    IAmbassadorComponentDescriptor descriptor = CreateComponentDescriptor(context);

                    return _observer.OnOpenComponentAsync(descriptor);
                })
                .Unwrap(_taskFactory.Scheduler)
                .ContinueWith(_ =>
                {
                    // This continuation runs whether the open notification succeeded, faulted or
                    // was canceled, so destruction is still tracked. The returned task reflects
                    // only this step.
                    context.Component.Destroyed += OnViewDestroyed;

                    if (context.Component.IsDestroyed)
                    {
                        // Cover the case when a component is destroyed during creation from UI repository
                        OnViewDestroyed(context.Component);
                    }
                }, _taskFactory.Scheduler);
        }

        private void OnViewDestroyed(object sender, EventArgs e)
        {
            // The event sender is cast to the controller, whose key is reported and whose event is
            // unsubscribed.
            var controller = (IController)sender;

            OnViewDestroyed(controller);
        }

        private void OnViewDestroyed(IController controller)
        {
            // Unsubscribing first detaches this handler from the component before the close is
            // reported.
            controller.Destroyed -= OnViewDestroyed;

            // The close-notification task is not awaited here, and its outcome is not observed.
            _observer.OnCloseComponentAsync(controller.ComponentKey);
        }
    }
}
