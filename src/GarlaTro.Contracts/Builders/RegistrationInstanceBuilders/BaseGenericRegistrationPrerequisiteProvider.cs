/*
 * Serves values for prerequisites whose types are closed forms of one open generic implementation
 * type. Each request runs on a TaskFactory bound to the given scheduler. GetValue looks up a
 * factory cached per closed prerequisite type and, on the first request for that type, asks the
 * subclass's TryCreateValueFactory for one under a per-type lock. Subclass factories read
 * constructor arguments through the shared FactoryContext over the repository and through
 * ParameterDependencies. IsGenericAssignableFrom is the match test that decides whether a
 * prerequisite's generic definition is served by the implementation.
 */
namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using GarlaTro.Contracts.Prerequisites;

    internal abstract class BaseGenericRegistrationPrerequisiteProvider : IPrerequisiteProvider<object>
    {
        private readonly Type _implementationType;
        /// <summary>
        /// One lock object per prerequisite type, so building a factory for one type does not block
        /// requests for another.
        /// </summary>
        private readonly ConcurrentDictionary<Type, object> _syncs = new ConcurrentDictionary<Type, object>();
        /// <summary>
        /// Built factories keyed by closed prerequisite type; entries are added here and never
        /// removed.
        /// </summary>
        private readonly ConcurrentDictionary<Type, IFactory<object>> _factories = new ConcurrentDictionary<Type, IFactory<object>>();
        private readonly TaskFactory _taskFactory;
        private readonly IFactoryContext _factoryContext;
        private readonly IPrerequisiteRepository _repository;
        private readonly IDictionary<ParameterDependencyKey, IParameterDependency> _parameterDependencies;

        protected BaseGenericRegistrationPrerequisiteProvider(IPrerequisiteRepository repository, Type implementationType, IDictionary<ParameterDependencyKey, IParameterDependency> parameterDependencies, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(repository, nameof(repository));
            Guard.ArgumentIsNotNull(implementationType, nameof(implementationType));
            Guard.ArgumentIsNotNull(parameterDependencies, nameof(parameterDependencies));

            // TaskFactory treats a null scheduler as the scheduler that is current when each task
            // starts.
            this._taskFactory = new TaskFactory(scheduler);
            this._repository = repository;
            this._implementationType = implementationType;
            this._parameterDependencies = parameterDependencies;
            this._factoryContext = new RepositoryFactoryContext(repository);
        }

        public TaskScheduler Scheduler
        {
            get
            {
                return _taskFactory.Scheduler;
            }
        }

        public Type ImplementationType
        {
            get
            {
                return _implementationType;
            }
        }

        public IPrerequisiteRepository Repository
        {
            get
            {
                return _repository;
            }
        }

        public IDictionary<ParameterDependencyKey, IParameterDependency> ParameterDependencies
        {
            get
            {
                return _parameterDependencies;
            }
        }

        public IFactoryContext FactoryContext
        {
            get
            {
                return _factoryContext;
            }
        }

        public static bool IsGenericAssignableFrom(Type baseType, Type implementationType)
        {
            Guard.ArgumentIsNotNull(baseType, nameof(baseType));
            Guard.ArgumentIsNotNull(implementationType, nameof(implementationType));
            // Both types must be open definitions such as IRepo<> and Repo<>; closed types fail
            // this guard.
            Guard.IsTrue(baseType.IsGenericTypeDefinition && implementationType.IsGenericTypeDefinition);

            if (baseType == implementationType)
                return true;

            Type[] baseArguments = baseType.GetGenericArguments();
            Type[] implementationArguments = implementationType.GetGenericArguments();
            // Arity must match because the implementation is later closed with the prerequisite's
            // own arguments, so Pair<,> never matches IRepo<> even if it implements it.
            if (baseArguments.Length != implementationArguments.Length)
                return false;

            // GetInterfaces also lists interfaces inherited from base classes.
            Type[] interfaces = implementationType.GetInterfaces();
            foreach (Type type in interfaces)
            {
                if (type.IsGenericType && (type.GetGenericTypeDefinition() == baseType))
                    return true;
            }

            Type currentType = implementationType.BaseType;
            // Stops at the first non-generic base class, so a generic base above a non-generic one
            // is not found.
            while ((currentType != null) && currentType.IsGenericType)
            {
                if (currentType.GetGenericTypeDefinition() == baseType)
                    return true;

                currentType = currentType.BaseType;
            }

            return false;
        }

        /// <summary>
        /// Returns false when the prerequisite type is not served by this implementation;
        /// GetValue's Guard.IsTrue then rejects the request.
        /// </summary>
        protected abstract bool TryCreateValueFactory(IPrerequisite prerequisite, out IFactory<object> factory);

        public Task<object> GetValueAsync(IPrerequisite prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            if (_taskFactory != null)
                return this._taskFactory.StartNew(() => this.GetValue(prerequisite));

            try
            {
                return this.GetValue(prerequisite).FromValue();
            }
            catch (Exception exception)
            {
                return exception.FromException<object>();
            }
        }

        private object GetValue(IPrerequisite prerequisite)
        {
            IFactory<object> factory;
            // Fast path without locking once a factory exists.
            if (_factories.TryGetValue(prerequisite.PrerequisiteType, out factory))
                return factory.Create();

            lock (_syncs.GetOrAdd(prerequisite.PrerequisiteType, _ => new object()))
            {
                // Checked again under the lock because another thread may have added the factory
                // between the first lookup and taking the lock.
                if (!_factories.TryGetValue(prerequisite.PrerequisiteType, out factory))
                {
                    Guard.IsTrue(this.TryCreateValueFactory(prerequisite, out factory));
                    _factories.TryAdd(prerequisite.PrerequisiteType, factory);
                }
            }

            // Create runs outside the lock; whether it returns a new or a cached object depends on
            // the subclass factory.
            return factory.Create();
        }
    }
}
