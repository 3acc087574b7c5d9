/*
 * Supplies UI factories that hand back one live controller per parameter key instead of creating a
 * new one on every request. A closed UniqueByParameterUiFactoryPrerequisite is turned, through
 * reflection, into a typed FactoryProvider. That provider looks up the underlying factory and the
 * key selector in the repository and caches one UiFactory wrapper per factory key and
 * prerequisite. Each wrapper keeps one ControllerProvider per key selected from the parameter.
 * That provider shares an in-flight creation, reactivates a live controller on the UI scheduler,
 * and forgets the controller once it signals destruction, so the next request builds a fresh one.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Prerequisites;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity;

namespace BrariVan.Shell.Core.PrerequisiteProviders
{
    public sealed class UniqueByParameterUiFactoryPrerequisiteProvider
        : ISyncPrerequisiteProvider<IUiFactory>
    {
        private readonly TaskFactory _backgroundTaskFactory;
        private readonly TaskFactory _uiTaskFactory;
        private readonly IPrerequisiteRepository _repository;

        /// <summary>
        /// Caches one wrapper per underlying factory key and prerequisite, so repeated GetValue
        /// calls for an equal prerequisite return the same UiFactory and share its controllers.
        /// </summary>
        private readonly ConcurrentDictionary<UniqueFactoryKey, IUiFactory> _factories =
            new ConcurrentDictionary<UniqueFactoryKey, IUiFactory>();

        public UniqueByParameterUiFactoryPrerequisiteProvider(IPrerequisiteRepository repository,
            TaskScheduler backgroundTaskScheduler, TaskScheduler uiTaskScheduler)
        {
            Guard.ArgumentIsNotNull(repository, @"repository");
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, @"backgroundTaskScheduler");

            _repository = repository;

            // Both factories run continuations synchronously by default. The background factory
            // drives the destruction watch, and the UI factory runs the reuse check in
            // ControllerProvider.
            _backgroundTaskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None,
                TaskContinuationOptions.ExecuteSynchronously, backgroundTaskScheduler);

            _uiTaskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None,
                TaskContinuationOptions.ExecuteSynchronously, uiTaskScheduler);
        }

        public IUiFactory GetValue(IPrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, @"prerequisite");

            IFactory<IUiFactory> factoryProvider;

            // Only a closed UniqueByParameterUiFactoryPrerequisite is accepted. Any other
            // prerequisite type makes TryCreateFactoryProvider return false, and the guard rejects
            // the argument.
            Guard.ArgumentSatisfies(TryCreateFactoryProvider(prerequisite, out factoryProvider), "prerequisite");

            return factoryProvider.Create();
        }

        private bool TryCreateFactoryProvider(IPrerequisite prerequisite, out IFactory<IUiFactory> factoryProvider)
        {
            Type type = prerequisite.GetType();

            // The controller and parameter types are read from the prerequisite's generic
            // arguments so that a FactoryProvider closed over the same types can be built. Its
            // constructor receives this provider and the prerequisite.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(UniqueByParameterUiFactoryPrerequisite<,>))
            {
                Type controllerType = type.GetGenericArguments()[0];
                Type paramType = type.GetGenericArguments()[1];
                IFactory<IUiFactory> provider = (IFactory<IUiFactory>) Activator.CreateInstance(
                                                                                       typeof(FactoryProvider<,>).
                                                                                           MakeGenericType(controllerType,
                                                                                               paramType),
                                                                                       this, prerequisite);
                factoryProvider = provider;
                return true;
            }

            factoryProvider = null;
            return false;
        }

        /// <summary>
        /// Key for the wrapper cache, equal only when the factory keys compare equal and the
        /// prerequisites are Equal.
        /// </summary>
        private struct UniqueFactoryKey: IEquatable<UniqueFactoryKey>
        {
            private readonly UiKey _factoryKey;
            private readonly BasePrerequisite _prerequisite;

            public UniqueFactoryKey(UiKey factoryKey, BasePrerequisite prerequisite)
            {
                _factoryKey = factoryKey;
                _prerequisite = prerequisite;
            }

            public override bool Equals(object obj)
            {
                return obj is UniqueFactoryKey && Equals((UniqueFactoryKey) obj);
            }

            public bool Equals(UniqueFactoryKey other)
            {
                return _factoryKey == other._factoryKey && _prerequisite.Equals(other._prerequisite);
            }

            /// <summary>
            /// Hashing only the factory key stays consistent with Equals, since equal keys always
            /// share a factory key. Prerequisites that differ under one factory key land in the
            /// same bucket and are told apart by Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return _factoryKey.GetHashCode();
            }
        }

        private sealed class FactoryProvider<TController, TParam>
            : IFactory<IUiFactory>
            where TController : class, IController
        {
            private readonly UniqueByParameterUiFactoryPrerequisiteProvider _owner;
            private readonly UniqueByParameterUiFactoryPrerequisite<TController, TParam> _factoryPrerequisite;

            public FactoryProvider(UniqueByParameterUiFactoryPrerequisiteProvider owner,
                UniqueByParameterUiFactoryPrerequisite<TController, TParam> factoryPrerequisite)
            {
                _owner = owner;
                _factoryPrerequisite = factoryPrerequisite;
            }

            public IUiFactory Create()
            {
                // The underlying typed factory is resolved on every Create call, before the cache
                // lookup, because its FactoryKey is part of the cache key.
                IUiFactory<TController,TParam> factory = _owner._repository.GetValue<IUiFactory<TController, TParam>>(_factoryPrerequisite.Prerequisite);

                // Without a key selector prerequisite, the parameter itself is the key, so equal
                // parameter values share one controller.
                IFactory<TParam, object> keySelector = _factoryPrerequisite.KeySelectorPrerequisite == null
                    ? new DelegateFactory<TParam, object>(param => param)
                    : _owner._repository.GetValue(_factoryPrerequisite.KeySelectorPrerequisite);

                // GetOrAdd may run the value delegate more than once under contention, but it
                // stores only one wrapper per key. The factory and key selector captured in the
                // first stored wrapper are the ones used afterwards.
                return _owner._factories.GetOrAdd(new UniqueFactoryKey(factory.FactoryKey, _factoryPrerequisite),
                    key => new UiFactory<TController, TParam>(factory, keySelector, _owner._backgroundTaskFactory,
                        _owner._uiTaskFactory));
            }
        }

        private sealed class UiFactory<TController, TParam>
            : BaseUiFactory<TController,TParam>
            where TController : class, IController
        {
            private readonly IUiFactory<TController, TParam> _factory;
            private readonly IFactory<TParam, object> _keySelector;
            private readonly TaskFactory _backgroundTaskFactory;
            private readonly TaskFactory _uiTaskFactory;
            /// <summary>
            /// Holds one ControllerProvider per selected key. Entries are never removed here; each
            /// provider decides on its own whether to reuse or recreate its controller.
            /// </summary>
            private readonly ConcurrentDictionary<object, ControllerProvider<TController, TParam>> _providers = new ConcurrentDictionary<object, ControllerProvider<TController, TParam>>();

            public UiFactory(IUiFactory<TController,TParam> factory, IFactory<TParam, object> keySelector,
                TaskFactory backgroundTaskFactory, TaskFactory uiTaskFactory)
                : base(factory.FactoryKey, backgroundTaskFactory.Scheduler)
            {
                Guard.ArgumentIsNotNull(factory, "factory");
                Guard.ArgumentIsNotNull(keySelector, "keySelector");
                Guard.ArgumentIsNotNull(uiTaskFactory, "uiTaskFactory");

                _factory = factory;
                _keySelector = keySelector;
                _backgroundTaskFactory = backgroundTaskFactory;
                _uiTaskFactory = uiTaskFactory;
            }

            protected override Task<TController> CreateControllerAsync(IUiFactoryComponentContext context, TParam param)
            {
                // The key selector maps the parameter to the cache key. A null key makes the
                // dictionary throw ArgumentNullException.
                return _providers.GetOrAdd(_keySelector.Create(param), _ => CreateProvider()).CreateAsync(context, param);
            }

            private ControllerProvider<TController, TParam> CreateProvider()
            {
                return new ControllerProvider<TController, TParam>(_factory, _backgroundTaskFactory,
                    _uiTaskFactory);
            }
        }

        /// <summary>
        /// Holds at most one controller creation task for one key. On each request it decides
        /// whether to share that task, reuse its finished controller, or start again.
        /// </summary>
        private sealed class ControllerProvider<TController, TParam> where TController : class, IController
        {
            private readonly IUiFactory<TController, TParam> _factory;
            private readonly TaskFactory _uiTaskFactory;
            private readonly TaskFactory _backgroundTaskFactory;
            private Task<TController> _controllerTask;

            public ControllerProvider(IUiFactory<TController, TParam> factory, TaskFactory backgroundTaskFactory,
                TaskFactory uiTaskFactory)
            {
                _factory = factory;
                _uiTaskFactory = uiTaskFactory;
                _backgroundTaskFactory = backgroundTaskFactory;
            }

            public Task<TController> CreateAsync(IUiFactoryComponentContext context, TParam param)
            {
                // The lock makes the check and the start of a new creation one step, so concurrent
                // requests for the same key receive the same task.
                lock (this)
                {
                    Task<TController> controllerTask;

                    if (!TryGetController(out controllerTask))
                    {
                        controllerTask = _factory.CreateAsync(param, context);

                        BindController(controllerTask);
                    }

                    return controllerTask;
                }
            }

            private bool TryGetController(out Task<TController> controllerTask)
            {
                // If the task is null, we've never been called.
                if (_controllerTask == null || _controllerTask.IsFaulted || _controllerTask.IsCanceled)
                {
                    controllerTask = null;
                    return false;
                }

                // If the task isn't completed, we can return it.
                if (!_controllerTask.IsCompleted)
                {
                    controllerTask = _controllerTask;
                    return true;
                }

                // if the task has been destroyed, we should create a new one.
                if (!_uiTaskFactory.StartNew(() =>
                    {
                        if (_controllerTask.Result.IsDestroyed)
                            return false;

                        IActivationController controller = _controllerTask.Result as IActivationController;

                        if (controller != null)
                        {
                            controller.BringToFront();
                            controller.Activate();
                        }

                        return true;
                    }).Result)
                {
                    controllerTask = null;
                    return false;
                }

                controllerTask = _controllerTask;
                return true;
            }

            private void BindController(Task<TController> controllerTask)
            {
                _controllerTask = controllerTask;

                // Keep the controller bound until it is destroyed.
                _controllerTask.ContinueWith(task => WaitDestroyed(task.Result), CancellationToken.None,
                    TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled |
                    TaskContinuationOptions.ExecuteSynchronously, _backgroundTaskFactory.Scheduler)
                    .Unwrap(_backgroundTaskFactory.Scheduler).ContinueWith(task => UnbindController(controllerTask.Result), _backgroundTaskFactory);
            }

            private Task WaitDestroyed(TController controller)
            {
                // StartWith supplies the current IsDestroyed, so an already destroyed controller
                // completes the task at once. Otherwise the first Destroyed event completes it.
                return Observable.FromEventPattern<EventHandler, EventArgs>(h => (s, e) => h(s, e), h => controller.Destroyed += h,
                    h => controller.Destroyed -= h)
                    .Select(u => true).StartWith(controller.IsDestroyed)
                    .Where(isDestroyed => isDestroyed).FirstAsync()
                    .ToTask();
            }

            private void UnbindController(TController controller)
            {
                lock (this)
                {
                    // The slot is cleared only if it still holds this same controller, so a stale
                    // unbind cannot drop a newer one. For example, if A is destroyed and a request
                    // creates B before A's unbind runs, B's task stays bound.
                    if (_controllerTask != null && _controllerTask.Status == TaskStatus.RanToCompletion &&
                        ReferenceEquals(controller, _controllerTask.Result))
                    {
                        _controllerTask = null;
                    }
                }
            }
        }
    }
}
