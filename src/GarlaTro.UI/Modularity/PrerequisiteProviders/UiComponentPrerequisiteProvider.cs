/*
 * Resolves keyed prerequisites to UI controllers. GetValueAsync first awaits the permission value,
 * then on the background scheduler checks whether the key's component is registered. If it is
 * registered, the controller of the prerequisite's type is returned, whatever the permission
 * value. If it is not, it throws a permission-denied error when permission is false and an
 * invalid-operation error otherwise. ResolveController is generic but the type is known only at
 * run time, so a closed ControllerReader is built by reflection once per type and cached.
 */
namespace GarlaTro.UI.Modularity.PrerequisiteProviders
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading.Tasks;
    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using BrariVan.Shell.Contracts.Modularity;
    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Prerequisites;
    using GarlaTro.UI.Contracts.Prerequisites;

    internal sealed class UiComponentPrerequisiteProvider
        : IKeyedPrerequisiteProvider<UiKey, object>
    {
        /// <summary>
        /// Held in a static field so GetOrAdd reuses one delegate instead of creating one on every
        /// call.
        /// </summary>
        private static readonly Func<Type, IControllerReader> ControllerReaderFactory = CreateControllerReader;

        private readonly IUiRepository _repository;
        private readonly IPrerequisiteValueProvider<bool> _permissionProvider;
        private readonly TaskScheduler _backgroundTaskScheduler;
        /// <summary>
        /// Per-instance cache of readers keyed by controller type; concurrent because resolutions
        /// run on the background scheduler.
        /// </summary>
        private readonly ConcurrentDictionary<Type, IControllerReader> _readers;

        public UiComponentPrerequisiteProvider(
            IUiRepository repository,
            IPrerequisiteValueProvider<bool> permissionProvider,
            TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(repository, nameof(repository));
            Guard.ArgumentIsNotNull(permissionProvider, nameof(permissionProvider));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));

            _repository = repository;
            _permissionProvider = permissionProvider;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _readers = new ConcurrentDictionary<Type, IControllerReader>();
        }

        public Task<object> GetValueAsync(IKeyedPrerequisite<UiKey> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            // Registration is checked before permission. The permission result only chooses which
            // exception is thrown for an unregistered key.
            return _permissionProvider.GetAsync().ContinueSynchronouslyWith(permission =>
                {
                    if (_repository.IsComponentRegistered(prerequisite.Key))
                    {
                        return GetController(prerequisite);
                    }

                    if (!permission.Result)
                    {
                        throw new PermissionDeniedException($"UI component {prerequisite.Key} cannot be resolved because permission is denied.");
                    }

                    throw new InvalidOperationException($"UI component {prerequisite.Key} is not registered.");
                },
                _backgroundTaskScheduler);
        }

        private static IControllerReader CreateControllerReader(Type controllerType)
        {
            // MakeGenericType throws if controllerType breaks the class constraint, for example a
            // value type.
            return (IControllerReader)Activator.CreateInstance(typeof(ControllerReader<>).MakeGenericType(controllerType));
        }

        private object GetController(IKeyedPrerequisite<UiKey> prerequisite)
        {
            // Under concurrent misses GetOrAdd may run the factory more than once, but only one
            // reader is stored and later calls reuse it.
            return _readers.GetOrAdd(prerequisite.PrerequisiteType, ControllerReaderFactory).GetController(_repository, prerequisite.Key);
        }

        /// <summary>
        /// A non-generic view lets readers for different controller types share one dictionary.
        /// </summary>
        private interface IControllerReader
        {
            object GetController(IUiRepository repository, UiKey componentKey);
        }

        private sealed class ControllerReader<TController> : IControllerReader
            where TController : class
        {
            public object GetController(IUiRepository repository, UiKey componentKey)
            {
                return repository.ResolveController<TController>(componentKey);
            }
        }
    }
}
