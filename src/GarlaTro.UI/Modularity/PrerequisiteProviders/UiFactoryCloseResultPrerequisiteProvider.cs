/*
 * Wraps a UI factory so that creating a component yields a task that completes only when that
 * component is destroyed, carrying a controller resolved for it. GetValueAsync casts the
 * prerequisite and hands it a visitor whose Visit overload recovers the generic controller, result
 * and optional parameter types. The overload fetches the inner factory from the prerequisite
 * repository and maps it, on the background scheduler, to a ResultUiFactoryDecorator. When that
 * decorator creates a component, it resolves the TResult controller for the new component key at
 * once. It then waits for the Destroyed event, or an already true IsDestroyed, and completes with
 * that controller.
 */
namespace GarlaTro.UI.Modularity.PrerequisiteProviders
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Threading.Tasks;
    using System.Threading.Tasks;
    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using BrariVan.Shell.Contracts.Modularity;
    using BrariVan.Shell.Contracts.Modularity.Controllers;
    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Prerequisites;
    using GarlaTro.UI.Contracts.Modularity;
    using GarlaTro.UI.Contracts.Prerequisites;

    public class UiFactoryCloseResultPrerequisiteProvider : IPrerequisiteProvider<IUiFactory>
    {
        private readonly IPrerequisiteRepository _prerequisiteRepository;
        private readonly IUiRepository _uiRepository;
        private readonly TaskScheduler _backgroundTaskScheduler;

        public UiFactoryCloseResultPrerequisiteProvider(
            IPrerequisiteRepository prerequisiteRepository,
            IUiRepository uiRepository,
            TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(prerequisiteRepository, nameof(prerequisiteRepository));
            Guard.ArgumentIsNotNull(uiRepository, nameof(uiRepository));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));

            _prerequisiteRepository = prerequisiteRepository;
            _uiRepository = uiRepository;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        public Task<IUiFactory> GetValueAsync(IPrerequisite prerequisite)
        {
            // Any other prerequisite kind fails here with an InvalidCastException.
            var typedPrerequisite = (IUiFactoryCloseResultPrerequisite)prerequisite;
            // A new visitor per call, because it carries its result in a mutable field.
            var visitor = new FactoryVisitor(_prerequisiteRepository, _uiRepository, _backgroundTaskScheduler);

            typedPrerequisite.Accept(visitor);

            // FactoryTask stays null unless Accept called one of the Visit overloads.
            return visitor.FactoryTask;
        }

        private class FactoryVisitor : IUiFactoryCloseResultPrerequisiteVisitor
        {
            private readonly IPrerequisiteRepository _prerequisiteRepository;
            private readonly IUiRepository _uiRepository;
            private readonly TaskScheduler _backgroundTaskScheduler;
            private Task<IUiFactory> _factoryTask;

            public FactoryVisitor(
                IPrerequisiteRepository prerequisiteRepository,
                IUiRepository uiRepository,
                TaskScheduler backgroundTaskScheduler)
            {
                _prerequisiteRepository = prerequisiteRepository;
                _uiRepository = uiRepository;
                _backgroundTaskScheduler = backgroundTaskScheduler;
            }

            public Task<IUiFactory> FactoryTask
            {
                get { return _factoryTask; }
            }

            /// <summary>
            /// Handles factories without a parameter. If the inner factory task faults, t.Result
            /// rethrows its error, so the returned task faults as well.
            /// </summary>
            public void Visit<TController, TResult>(
                UiFactoryCloseResultPrerequisite<TController, TResult>
                    uiFactoryCloseResultPrerequisite)
                where TController : class, IController
                where TResult : class
            {
                _factoryTask =
                    _prerequisiteRepository
                        .GetValueAsync<IUiFactory<TController>>(uiFactoryCloseResultPrerequisite.Prerequisite)
                        .ContinueSynchronouslyWith<IUiFactory<TController>, IUiFactory>(t => new ResultUiFactoryDecorator<TController, TResult>(t.Result, _uiRepository, _backgroundTaskScheduler), _backgroundTaskScheduler);
            }

            /// <summary>
            /// Same mapping as the parameterless overload, but the inner factory takes a TParam and
            /// the matching three-argument decorator is built.
            /// </summary>
            public void Visit<TController, TResult, TParam>(
                UiFactoryCloseResultPrerequisite<TController, TResult, TParam>
                    uiFactoryCloseResultPrerequisite)
                where TController : class, IController
                where TResult : class
            {
                _factoryTask =
                    _prerequisiteRepository
                        .GetValueAsync<IUiFactory<TController, TParam>>(
                            uiFactoryCloseResultPrerequisite
                                .Prerequisite)
                        .ContinueSynchronouslyWith<IUiFactory<TController, TParam>, IUiFactory>(
                            t =>
                                new ResultUiFactoryDecorator
                                    <TController, TResult, TParam>(
                                    t.Result,
                                    _uiRepository,
                                    _backgroundTaskScheduler), _backgroundTaskScheduler);
            }
        }

        /// <summary>
        /// Uses the source's FactoryKey, so the wrapped factory carries the same key as the one it
        /// decorates.
        /// </summary>
        private class ResultUiFactoryDecorator<TController, TResult> :
            BaseUiFactory<TResult>
            where TController : class, IController
            where TResult : class
        {
            private readonly IUiFactory<TController> _source;
            private readonly IUiRepository _uiRepository;
            private readonly TaskScheduler _backgroundTaskScheduler;

            public ResultUiFactoryDecorator(
                IUiFactory<TController> source,
                IUiRepository uiRepository,
                TaskScheduler backgroundTaskScheduler) : base(source.FactoryKey, backgroundTaskScheduler)
            {
                _source = source;
                _uiRepository = uiRepository;
                _backgroundTaskScheduler = backgroundTaskScheduler;
            }

            protected override Task<TResult> CreateControllerAsync(IUiFactoryComponentContext context)
            {
                // Creation is delegated to the source; only the completion of the returned task is
                // reshaped.
                return WaitComponentDestroyed<TController, TResult>(_source.CreateAsync(context));
            }

            private Task<TParamType> WaitComponentDestroyed<TControllerType, TParamType>(Task<TControllerType> controllerTask)
                where TControllerType : IController
                where TParamType : class
            {
                // The selector resolves a controller of the requested type by the created
                // component's key.
                return WaitComponentDestroyed<TControllerType, TParamType>(controllerTask, c => _uiRepository.ResolveController<TParamType>(c.ComponentKey));
            }

            private Task<TParamType> WaitComponentDestroyed<TControllerType, TParamType>(
                Task<TControllerType> controllerTask,
                Func<TControllerType, TParamType> resultSelector)
                where TControllerType : IController
            {
                // The continuation yields a task of a task; Unwrap flattens it, so the caller gets
                // one task that ends when the wait does.
                return controllerTask.ContinueSynchronouslyWith(
                        task => WaitDestroyed(task.Result, resultSelector), _backgroundTaskScheduler)
                    .Unwrap(_backgroundTaskScheduler);
            }

            private Task<TParamType> WaitDestroyed<TControllerType, TParamType>(
                TControllerType controller,
                Func<TControllerType, TParamType> resultSelector)
                where TControllerType : IController
            {
                // The result is looked up when the component is created, not when it is destroyed,
                // so the value delivered is the one resolved before waiting.
                var result = resultSelector(controller);

                // StartWith emits the current IsDestroyed before any event. If it is already true,
                // it passes Where and FirstAsync completes at once with result. If it is false, it
                // is filtered out and the first Destroyed event, mapped to true, completes the
                // task. Completion ends the subscription and removes the handler.
                return Observable.FromEventPattern<EventHandler, EventArgs>(
                        handler =>
                            new EventHandler(
                                (s, e) => handler(s, e)),
                                ev => controller.Destroyed += ev,
                                ev => controller.Destroyed -= ev)
                    .Select(u => true)
                    .StartWith(controller.IsDestroyed)
                    .Where(isDestroyed => isDestroyed)
                    .Select(a => result)
                    .FirstAsync()
                    .ToTask();
            }
        }

        /// <summary>
        /// Parameterised twin of the decorator above; it differs only in passing param to the
        /// source factory.
        /// </summary>
        private class ResultUiFactoryDecorator<TController, TResult, TParam> :
            BaseUiFactory<TResult, TParam>
            where TController : class, IController
            where TResult : class
        {
            private readonly IUiFactory<TController, TParam> _source;
            private readonly IUiRepository _uiRepository;
            private readonly TaskScheduler _backgroundTaskScheduler;

            public ResultUiFactoryDecorator(
                IUiFactory<TController, TParam> source,
                IUiRepository uiRepository,
                TaskScheduler backgroundTaskScheduler) : base(source.FactoryKey, backgroundTaskScheduler)
            {
                _source = source;
                _uiRepository = uiRepository;
                _backgroundTaskScheduler = backgroundTaskScheduler;
            }

            protected override Task<TResult> CreateControllerAsync(
                IUiFactoryComponentContext context, TParam param)
            {
                // The source factory takes param first and context second, the reverse of this
                // override's order.
                return WaitComponentDestroyed<TController, TResult>(_source.CreateAsync(param, context));
            }

            private Task<TParamType> WaitComponentDestroyed<TControllerType, TParamType>(Task<TControllerType> controllerTask)
                where TControllerType : IController
                where TParamType : class
            {
                return WaitComponentDestroyed<TControllerType, TParamType>(controllerTask, c => _uiRepository.ResolveController<TParamType>(c.ComponentKey));
            }

            /// <summary>
            /// Same chaining and unwrapping as the parameterless decorator's overload.
            /// </summary>
            private Task<TParamType> WaitComponentDestroyed<TControllerType, TParamType>(Task<TControllerType> controllerTask, Func<TControllerType, TParamType> resultSelector)
                where TControllerType : IController
            {
                return controllerTask.ContinueSynchronouslyWith(
                        task => WaitDestroyed(task.Result, resultSelector), _backgroundTaskScheduler)
                    .Unwrap(_backgroundTaskScheduler);
            }

            private Task<TParamType> WaitDestroyed<TControllerType, TParamType>(
                TControllerType controller,
                Func<TControllerType, TParamType> resultSelector)
                where TControllerType : IController
            {
                // As above, the controller is resolved before waiting, and the wait ends on the
                // current IsDestroyed or the first Destroyed event.
                var result = resultSelector(controller);

                return Observable.FromEventPattern<EventHandler, EventArgs>(
                        handler => new EventHandler((s, e) => handler(s, e)), 
                        ev => controller.Destroyed += ev, 
                        ev => controller.Destroyed -= ev)
                    .Select(u => true)
                    .StartWith(controller.IsDestroyed)
                    .Where(isDestroyed => isDestroyed)
                    .Select(a => result)
                    .FirstAsync()
                    .ToTask();
            }
        }
    }
}
