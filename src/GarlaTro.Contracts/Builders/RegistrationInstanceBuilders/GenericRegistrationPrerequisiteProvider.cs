/*
 * Serves prerequisites that are closed forms of the implementation's generic base, with one
 * instance per closed prerequisite type. TryCreateValueFactory closes the implementation with the
 * prerequisite's type arguments and wraps a factory built from the owner's parameter dependencies
 * in a ValueFactory. The ValueFactory creates the instance on first use and returns that same
 * instance afterwards, and the base class caches it per prerequisite type. Two prerequisite types
 * that close to the same implementation, such as IA<int> and IB<int>, get separate factories and
 * so separate instances.
 */
namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    using BrariVan.Common;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using GarlaTro.Contracts.Prerequisites;

    internal sealed class GenericRegistrationPrerequisiteProvider : BaseGenericRegistrationPrerequisiteProvider
    {
        private sealed class ValueFactory<T> : IFactory<object>
        {
            private readonly IFactory<IFactoryContext, T> _instanceFactory;
            private readonly BaseGenericRegistrationPrerequisiteProvider _owner;
            /// <summary>
            /// Both fields are volatile and _value is written before _initialized, so a thread that
            /// sees true also sees the value.
            /// </summary>
            private volatile bool _initialized;
            private volatile object _value;

            public ValueFactory(BaseGenericRegistrationPrerequisiteProvider owner)
            {
                var builder = new RegistrationInstanceFactoryBuilder<T>();
                foreach (KeyValuePair<ParameterDependencyKey, IParameterDependency> pair in owner.ParameterDependencies)
                {
                    builder.WithDependency(pair.Key, pair.Value);
                }

                builder.Build();

                _owner = owner;
                _instanceFactory = builder.InstanceFactory;
            }

            public object Create()
            {
                if (!_initialized)
                {
                    // Locks on the built factory, an object held only by this ValueFactory.
                    lock (_instanceFactory)
                    {
                        if (!_initialized)
                        {
                            // If creation throws, _initialized stays false and the next call tries
                            // again.
                            _value = _instanceFactory.Create(_owner.FactoryContext);
                            _initialized = true;
                        }
                    }
                }

                return _value;
            }
        }

        public GenericRegistrationPrerequisiteProvider(IPrerequisiteRepository repository, Type implementationType, IDictionary<ParameterDependencyKey, IParameterDependency> parameterDependencies, TaskScheduler scheduler)
            : base(repository, implementationType, parameterDependencies, scheduler)
        {
        }

        protected override bool TryCreateValueFactory(IPrerequisite prerequisite, out IFactory<object> factory)
        {
            Type prerequisiteType = prerequisite.PrerequisiteType;
            if (!prerequisiteType.IsGenericType || prerequisiteType.IsGenericTypeDefinition || !IsGenericAssignableFrom(prerequisiteType.GetGenericTypeDefinition(), this.ImplementationType))
            {
                factory = null;
                return false;
            }

            // Example: prerequisite IRepo<string> with implementation Repo<> closes to
            // Repo<string> and a ValueFactory<Repo<string>>.
            Type type = this.ImplementationType.MakeGenericType(prerequisiteType.GetGenericArguments());
            Type factoryType = typeof (ValueFactory<>).MakeGenericType(type);
            factory = (IFactory<object>)Activator.CreateInstance(factoryType, this);
            return true;
        }
    }
}
