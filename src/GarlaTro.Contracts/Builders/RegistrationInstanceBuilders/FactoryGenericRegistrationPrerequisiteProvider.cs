/*
 * Serves prerequisites that are a closed form of the implementation's generic base, or an IFactory
 * of one, by building a new object on each request. The prerequisite type is validated, the
 * implementation is closed with the prerequisite's own type arguments, and an InstanceFactory for
 * that closed type is built from the owner's parameter dependencies. For an IFactory prerequisite
 * the value handed out is the InstanceFactory itself, wrapped so that every request returns that
 * same factory object.
 */
namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    using BrariVan.Common;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using GarlaTro.Contracts.Prerequisites;

    internal sealed class FactoryGenericRegistrationPrerequisiteProvider : BaseGenericRegistrationPrerequisiteProvider
    {
        /// <summary>
        /// Returns the one object it was given on every call; here that object is the inner
        /// instance factory.
        /// </summary>
        private sealed class Factory : IFactory<object>
        {
            private readonly object _value;

            public Factory(object value)
            {
                _value = value;
            }

            public object Create()
            {
                return _value;
            }
        }

        private sealed class InstanceFactory<T>: IFactory<T>
        {
            private readonly IFactory<IFactoryContext, T> _instanceFactory;
            private readonly BaseGenericRegistrationPrerequisiteProvider _owner;

            public InstanceFactory(BaseGenericRegistrationPrerequisiteProvider owner)
            {
                var builder = new RegistrationInstanceFactoryBuilder<T>();
                // Every owner dependency is registered before Build, and the builder's
                // InstanceFactory is read only after Build.
                foreach (KeyValuePair<ParameterDependencyKey, IParameterDependency> pair in owner.ParameterDependencies)
                {
                    builder.WithDependency(pair.Key, pair.Value);
                }

                builder.Build();

                _owner = owner;
                _instanceFactory = builder.InstanceFactory;
            }

            public T Create()
            {
                // Runs the built factory on each call with the owner's repository-backed context;
                // nothing is cached here.
                return _instanceFactory.Create(_owner.FactoryContext);
            }
        }

        public FactoryGenericRegistrationPrerequisiteProvider(IPrerequisiteRepository repository, Type implementationType, IDictionary<ParameterDependencyKey, IParameterDependency> parameterDependencies, TaskScheduler scheduler)
            : base(repository, implementationType, parameterDependencies, scheduler)
        {
        }

        protected override bool TryCreateValueFactory(IPrerequisite prerequisite, out IFactory<object> factory)
        {
            Type prerequisiteType = prerequisite.PrerequisiteType;
            if (!this.IsValid(prerequisiteType))
            {
                factory = null;
                return false;
            }

            // IsValid has already checked that the type is a closed generic, so its definition can
            // be read here.
            if (prerequisiteType.GetGenericTypeDefinition() == typeof(IFactory<>))
            {
                IFactory<object> innerFactory = this.CreateFactory(prerequisiteType.GetGenericArguments()[0]);
                factory = new Factory(innerFactory);
                return true;
            }

            factory = this.CreateFactory(prerequisiteType);
            return true;
        }

        private IFactory<object> CreateFactory(Type baseType)
        {
            // Relies on the implementation's type parameters lining up with the base's arguments
            // by position: prerequisite IService<int> with implementation Service<> gives
            // Service<int> and an InstanceFactory<Service<int>>.
            Type type = this.ImplementationType.MakeGenericType(baseType.GetGenericArguments());
            return (IFactory<object>)Activator.CreateInstance(typeof(InstanceFactory<>).MakeGenericType(type), this);
        }

        private bool IsValid(Type prerequisiteType)
        {
            // Open definitions and non-generic types are rejected.
            if (!prerequisiteType.IsGenericType || prerequisiteType.IsGenericTypeDefinition)
                return false;

            Type genericTypeDefinition = prerequisiteType.GetGenericTypeDefinition();
            if (genericTypeDefinition != typeof(IFactory<>))
                return IsGenericAssignableFrom(genericTypeDefinition, this.ImplementationType);

            Type argumentType = prerequisiteType.GetGenericArguments()[0];
            // For IFactory<X>, X must itself be a closed generic whose definition the
            // implementation derives from or implements.
            return argumentType.IsGenericType && !argumentType.IsGenericTypeDefinition && IsGenericAssignableFrom(argumentType.GetGenericTypeDefinition(), ImplementationType);
        }
    }
}
