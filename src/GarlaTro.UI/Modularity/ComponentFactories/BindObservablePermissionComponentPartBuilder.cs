/*
 * Subscribes a UI component to a stream of boolean permission values and runs one of two callbacks
 * for each value. True runs the success callback, while false or an error in the stream runs the
 * fault callback. The static factories wrap typed callbacks into IUiComponent-based delegates.
 * ProcessAsync builds the stream, subscribes a PermissionObserver, and hands the subscription's
 * Dispose to the component's WhenDestroyed. The step it returns says only whether subscribing
 * worked, not what the permission is.
 */
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentParts;

using IUiComponent = BrariVan.Shell.Core.Modularity.IUiComponent;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public sealed class BindObservablePermissionComponentPartBuilder : BaseComponentPartBuilder
    {
        /// <summary>
        /// Produces the permission stream for a component; it is called once per ProcessAsync, so
        /// each component gets its own subscription.
        /// </summary>
        private readonly Func<IUiComponent, IObservable<Boolean>> _observableFactory;
        private readonly Action<IUiComponent> _onSucceeded;
        private readonly Action<IUiComponent> _onFaulted;

        private BindObservablePermissionComponentPartBuilder(Func<IUiComponent, IObservable<Boolean>> observableFactory,
                                                             Action<IUiComponent> onSucceeded, Action<IUiComponent> onFaulted)
        {
            _observableFactory = observableFactory;
            _onSucceeded = onSucceeded;
            _onFaulted = onFaulted;
        }

        /// <summary>
        ///     Creates the binding with the <paramref name="observableFactory" /> as it's source of truth.
        /// </summary>
        /// <param name="observableFactory">Component observable permission provider</param>
        /// <param name="onSucceeded">Invokes when the observable returns true</param>
        /// <param name="onFaulted">Invokes when the observable returns faulted</param>
        public static BindObservablePermissionComponentPartBuilder Create<TComponent>(
            Func<TComponent, IObservable<Boolean>> observableFactory, Action<TComponent> onSucceeded,
            Action<TComponent> onFaulted) where TComponent : IUiComponent =>
            new BindObservablePermissionComponentPartBuilder(component => observableFactory((TComponent)component),
                                                             component => onSucceeded((TComponent)component),
                                                             component => onFaulted((TComponent)component));

        /// <summary>
        ///     Creates the binding with the <see cref="IObservablePermissionComponentPart.ObservablePermission" /> as it's
        ///     source of truth
        /// </summary>
        /// <param name="onSucceeded">Invokes when the observable returns true</param>
        /// <param name="onFaulted">Invokes when the observable returns faulted</param>
        public static BindObservablePermissionComponentPartBuilder Create<TComponent>(Action<TComponent> onSucceeded,
                                                                                      Action<TComponent> onFaulted)
            where TComponent : IUiComponent, IObservablePermissionComponentPart =>
            Create<TComponent>(component => component.ObservablePermission, onSucceeded, onFaulted);

        /// <summary>
        ///     Creates and binds the faulted content using the component's <see cref="IAvailabilityController.Availability" />
        ///     and <see cref="IObservablePermissionComponentPart.ObservablePermission" />.
        /// </summary>
        /// <param name="onSucceeded">Invokes when the component is succeeded</param>
        /// <param name="onFaulted">Invokes when the component is faulted</param>
        public static BindObservablePermissionComponentPartBuilder CreateAndBindAvailability<TComponent>(
            Action<TComponent> onSucceeded, Action<TComponent> onFaulted)
            where TComponent : IUiComponent, IObservablePermissionComponentPart,
                               IAvailabilityController =>
            new BindObservablePermissionComponentPartBuilder(component => GetObservable((TComponent)component),
                                                             component => onSucceeded((TComponent)component),
                                                             component => onFaulted((TComponent)component));

        /// <summary>
        /// Any exception from the stream factory, the observer's construction or Subscribe goes to
        /// the context's exception strategy; if the strategy does not rethrow, the faulted step is
        /// returned. The casts in the typed Create wrappers run here for the stream factory, but
        /// for the callbacks they run later inside scheduled tasks, outside this try.
        /// </summary>
        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
        {
            var taskFactory = GetTaskFactory(context);
            try
            {
                var observable = _observableFactory(component);
                var observer = new PermissionObserver(component, _onSucceeded, _onFaulted, taskFactory);
                var subscription = observable.Subscribe(observer);
                // Ending the subscription is tied to the component's destruction rather than to
                // this method.
                component.WhenDestroyed(subscription.Dispose);
            }
            catch (Exception ex)
            {
                context.ExceptionStrategy.HandleOrRethrow(ex);
                return FaultedStep.FromValue();
            }

            // Succeeded means the subscription was set up; a false value arriving later still runs
            // the fault callback.
            return SucceededStep.FromValue();
        }

        private static IObservable<Boolean> GetObservable<TComponent>(TComponent component)
            where TComponent : IUiComponent, IObservablePermissionComponentPart, IAvailabilityController
        {
            var availability = component.Availability;
            // StartWith(true) makes the permission sequence emit true first, so the permission
            // side counts as granted until its source reports; how it is merged with availability
            // is left to ComponentPartsHelper.Combine.
            var observablePermission = component.ObservablePermission.StartWith(true);
            return ComponentPartsHelper.Combine(availability, observablePermission);
        }

        /// <summary>
        /// Turns each notification into a scheduled callback and keeps no state, so every repeated
        /// true or false runs its callback again.
        /// </summary>
        private sealed class PermissionObserver : IObserver<Boolean>
        {
            private readonly IUiComponent _component;
            private readonly Action<IUiComponent> _onSucceeded;
            private readonly Action<IUiComponent> _onFaulted;
            private readonly TaskFactory _taskFactory;

            public PermissionObserver(IUiComponent component, Action<IUiComponent> onSucceeded,
                                      Action<IUiComponent> onFaulted, TaskFactory taskFactory)
            {
                _component = component;
                _onSucceeded = onSucceeded;
                _onFaulted = onFaulted;
                _taskFactory = taskFactory;
            }

            public void OnNext(bool value)
            {
                if (value)
                {
                    // PreferFairness asks the scheduler to run earlier-queued work first, which
                    // favours running callbacks in the order values arrived, but only as a hint.
                    _taskFactory.StartNew(OnSucceeded, TaskCreationOptions.PreferFairness);
                }
                else
                {
                    _taskFactory.StartNew(OnFaulted, TaskCreationOptions.PreferFairness);
                }
            }

            public void OnError(Exception error)
            {
                // An error counts as a false value and the exception itself is not passed on;
                // since an Rx sequence ends after OnError, this is the last callback.
                _taskFactory.StartNew(OnFaulted, TaskCreationOptions.PreferFairness);
            }

            /// <summary>
            /// Completion schedules nothing, so whichever callback ran last stays in effect.
            /// </summary>
            public void OnCompleted()
            {}

            private void OnSucceeded()
            {
                _onSucceeded(_component);
            }

            private void OnFaulted()
            {
                _onFaulted(_component);
            }
        }
    }
}
