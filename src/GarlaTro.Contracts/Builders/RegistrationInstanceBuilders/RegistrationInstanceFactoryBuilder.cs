using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders.RegistrationInstanceBuilders
{
    /// <summary>
    /// Builder for building an instance factory for a registration.
    /// </summary>
    /// <typeparam name="TImplementation">   Type of the implementation. </typeparam>
    /// <seealso cref="GarlaTro.Contracts.Builders.IRegistrationInstanceFactoryBuilder{TImplementation}"/>
    internal sealed class RegistrationInstanceFactoryBuilder<TImplementation> 
        : IRegistrationInstanceFactoryBuilder<TImplementation>
    {
        private readonly IParameterDependencyProvider _parameterDependencyProvider;

        /// <summary>
        /// Overrides keyed by type and parameter name take precedence over overrides keyed by type
        /// alone; see GetParameterDependency.
        /// </summary>
        private readonly Dictionary<ParameterDependencyKey, IParameterDependency> _parameterDependencies
            = new Dictionary<ParameterDependencyKey, IParameterDependency>();

        private IEnumerable<RequiredPrerequisite> _instancePrerequisites;
        private IFactory<IFactoryContext, TImplementation> _instanceFactory;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="RegistrationInstanceFactoryBuilder{TImplementation}"/>
        /// using the default <see cref="AttributeParameterDependencyProvider"/>.
        /// </summary>
        public RegistrationInstanceFactoryBuilder()
            : this(AttributeParameterDependencyProvider.Default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="RegistrationInstanceFactoryBuilder{TImplementation}"/>.
        /// </summary>
        /// <param name="parameterDependencyProvider">The parameter dependency
        /// provider.</param>
        public RegistrationInstanceFactoryBuilder(
            IParameterDependencyProvider parameterDependencyProvider)
        {
            Guard.ArgumentIsNotNull(
                parameterDependencyProvider, nameof(parameterDependencyProvider));

            _parameterDependencyProvider = parameterDependencyProvider;
        }

        /// <summary>
        /// Gets the instance pre-requisites.
        /// </summary>
        public IEnumerable<RequiredPrerequisite> InstancePrerequisites
        {
            get
            {
                // Both values are set only by Build, so reading them before Build has run fails
                // the guard.
                Guard.IsNotNull(_instancePrerequisites);

                return _instancePrerequisites;
            }
        }

        /// <summary>
        /// Gets the instance factory.
        /// </summary>
        /// <value>
        /// The instance factory.
        /// </value>
        public IFactory<IFactoryContext, TImplementation> InstanceFactory
        {
            get
            {
                Guard.IsNotNull(_instanceFactory);

                return _instanceFactory;
            }
        }

        /// <summary>
        /// Sets the specified dependency override.
        /// </summary>
        /// <param name="key">    The parameter name. </param>
        /// <param name="dependency">    The parameter override. </param>
        public void WithDependency(
            ParameterDependencyKey key,
            IParameterDependency dependency)
        {
            Guard.ArgumentIsNotNull(dependency, nameof(dependency));

            // Add, unlike the indexer used by the other overloads, throws when the same key is
            // registered twice.
            _parameterDependencies.Add(key, dependency);
        }

        /// <summary>
        /// Sets the specified bound pre-requisite override.
        /// </summary>
        /// <typeparam name="T">   Generic type parameter. </typeparam>
        /// <param name="prerequisite">   The pre-requisite. </param>
        public void WithDependencyOverride<T>(Prerequisite<T> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));

            var key = new ParameterDependencyKey(typeof(T));
            // A type-only key applies to every constructor parameter of type T that has no
            // name-specific override. A later call replaces an earlier one for the same key.
            _parameterDependencies[key] = new PrerequisiteParameterDependency<T>(prerequisite);
        }

        /// <summary>
        /// Sets the specified bound pre-requisite override.
        /// </summary>
        /// <typeparam name="T">   Generic type parameter. </typeparam>
        /// <param name="prerequisite">   The pre-requisite. </param>
        public void WithDependencyOverride<T>(Prerequisite<T> prerequisite, string parameterName)
        {
            Guard.ArgumentIsNotNull(prerequisite, nameof(prerequisite));
            Guard.ArgumentIsNotEmpty(parameterName, nameof(parameterName));

            var key = new ParameterDependencyKey(typeof(T), parameterName);
            // The key includes the name, so this override wins over a type-only override for the
            // same parameter. Build rejects it if no constructor parameter has this type and name.
            _parameterDependencies[key] = new PrerequisiteParameterDependency<T>(prerequisite);
        }

        /// <summary>
        /// Sets the dependency override.
        /// </summary>
        /// <typeparam name="T">   Generic type parameter. </typeparam>
        /// <param name="value">   The value. </param>
        public void WithDependencyValue<T>(T value)
        {
            var key = new ParameterDependencyKey(typeof(T));
            // A later call for the same type replaces the earlier value. The value is fixed and
            // adds no prerequisite.
            _parameterDependencies[key] = new ValueParameterDependency<T>(value);
        }

        /// <summary>
        /// Sets the dependency override.
        /// </summary>
        /// <typeparam name="T">   Generic type parameter. </typeparam>
        /// <param name="value">   The value. </param>
        public void WithDependencyValue<T>(T value, string parameterName)
        {
            Guard.ArgumentIsNotEmpty(parameterName, nameof(parameterName));

            var key = new ParameterDependencyKey(typeof(T), parameterName);
            _parameterDependencies[key] = new ValueParameterDependency<T>(value);
        }

        /// <summary>
        /// Sets the dependency for the specified parameter to the default parameter value.
        /// </summary>
        /// <typeparam name="T">   Generic type parameter. </typeparam>
        /// <param name="parameterName">   The parameter name. </param>
        public void WithParameter<T>(string parameterName)
        {
            // The parameter name is not guarded here, so an empty or null name yields a type-only
            // key that matches every parameter of type T.
            var key = new ParameterDependencyKey(typeof(T), parameterName);
            _parameterDependencies[key] = new NamedParameterDependency<T>(parameterName);
        }

        /// <summary>
        /// Builds the instance factory.
        /// </summary>
        public void Build()
        {
            var constructor = RegistrationConstructorAttribute.GetConstructorInfo(typeof(TImplementation));
            var parameters = constructor.GetParameters();
            var dependencies = new IParameterDependency[parameters.Length];
            var parameterPrerequisites = new HashSet<RequiredPrerequisite>();

            // Validation runs before resolution so that a misspelled named override fails the
            // build instead of being silently ignored.
            ValidateParameterDependencies(parameters);

            for (var n = 0; n < parameters.Length; n++)
            {
                var parameter = parameters[n];
                var dependency = GetParameterDependency(parameter);

                dependencies[n] = dependency;

                // Only prerequisite-backed dependencies are collected. The HashSet keeps one entry
                // when several parameters share a prerequisite.
                if (dependency.TryGetPrerequisite(out var prerequisite))
                {
                    parameterPrerequisites.Add(
                        new RequiredPrerequisite(prerequisite, RequiredPrerequisiteOptions.PullModel));
                }
            }

            var factory = new ConstructorInvocationFactory(constructor);
            // The reflection invoker serves the first instance. Factory switches to a compiled
            // lambda on the second call.
            _instanceFactory = new Factory(dependencies,
                factory.Create);
            _instancePrerequisites = parameterPrerequisites;
        }

        private IParameterDependency GetParameterDependency(ParameterInfo parameter)
        {
            // Lookup order is name-specific override, then type-only override, then the provider's
            // default for the parameter.
            if (_parameterDependencies.TryGetValue(new ParameterDependencyKey(parameter.ParameterType, parameter.Name),
                    out var dependency))
            {
                return dependency;
            }
            else if (_parameterDependencies.TryGetValue(
                         new ParameterDependencyKey(parameter.ParameterType), out dependency))
            {
                return dependency;
            }

            return _parameterDependencyProvider.GetParameterDependency(parameter);
        }

        private void ValidateParameterDependencies(IEnumerable<ParameterInfo> parameters)
        {
            // With no overrides there is nothing to check against the constructor.
            if (_parameterDependencies.Count == 0)
            {
                return;
            }

            var parameterKeys = new HashSet<ParameterDependencyKey>();
            foreach (var parameter in parameters)
            {
                parameterKeys.Add(new ParameterDependencyKey(parameter.ParameterType, parameter.Name));
            }

            foreach (var key in _parameterDependencies.Keys)
            {
                // only checking those keys , which have a specific parameter set
                if (!string.IsNullOrEmpty(key.ParameterName))
                {
                    // A named key must match both the type and the name of a real parameter.
                    // Example: a key (int, "port") fails against a constructor taking (int count).
                    if (!parameterKeys.Contains(key))
                    {
                        throw new InvalidOperationException(
                            $"There is no parameter {key} in the constructor of {typeof(TImplementation)} to be overridden.");
                    }
                }
            }
        }

        private sealed class Factory : IFactory<IFactoryContext, TImplementation>
        {
            private readonly IParameterDependency[] _dependencies;
            /// <summary>
            /// Volatile ensures that readers on other threads see the compiled lambda once it is
            /// assigned.
            /// </summary>
            private volatile Func<IParameterDependency[], IFactoryContext, TImplementation> _factory;
            private int _status;

            public Factory(IParameterDependency[] dependencies,
                Func<IParameterDependency[], IFactoryContext, TImplementation> factory)
            {
                _factory = factory;
                _dependencies = dependencies;
            }

            public TImplementation Create(IFactoryContext context)
            {
                return GetFactory()(_dependencies, context);
            }

            private Func<IParameterDependency[], IFactoryContext, TImplementation> GetFactory()
            {
                // The state moves Init, then FirstInstanceCreated, then LambdaCompiled. The first
                // caller flips Init to FirstInstanceCreated and uses reflection. Callers arriving
                // in the LambdaCompiled state take the current delegate directly.
                if (Interlocked.CompareExchange(ref _status, (int)InstanceFactoryStatus.FirstInstanceCreated,
                        (int)InstanceFactoryStatus.Init) != (int)InstanceFactoryStatus.FirstInstanceCreated)
                {
                    // the first resolve uses the reflection based factory,
                    // later resolves use the already compiled lambda
                    return _factory;
                }

                // Only the thread that wins this exchange compiles. Others racing past it return
                // whatever delegate is current, either the reflection invoker or the new lambda.
                if (Interlocked.CompareExchange(ref _status, (int)InstanceFactoryStatus.LambdaCompiled,
                        (int)InstanceFactoryStatus.FirstInstanceCreated) == (int)InstanceFactoryStatus.FirstInstanceCreated)
                {
                    var constructor = RegistrationConstructorAttribute.GetConstructorInfo(typeof(TImplementation));

                    // this thread will compile lambda
                    _factory = InstanceLambdaFactory.Create<TImplementation>(constructor, _dependencies);
                }

                return _factory;
            }

            private enum InstanceFactoryStatus
            {
                Init = 0,

                FirstInstanceCreated = 1,

                LambdaCompiled = 2
            }
        }

        private sealed class ConstructorInvocationFactory : IFactory<IParameterDependency[], IFactoryContext, TImplementation>
        {
            private readonly ConstructorInfo _constructor;

            public ConstructorInvocationFactory(ConstructorInfo constructor)
            {
                _constructor = constructor;
            }

            public TImplementation Create(IParameterDependency[] dependencies, IFactoryContext context)
            {
                // Arguments are resolved in constructor parameter order, matching the dependencies
                // array built in Build.
                var parameters = new object[dependencies.Length];

                for (var n = 0; n < dependencies.Length; n++)
                {
                    parameters[n] = dependencies[n].Get(context);
                }

                // Exceptions thrown by the constructor surface wrapped by reflection as
                // TargetInvocationException.
                return (TImplementation)_constructor.Invoke(parameters);
            }
        }
    }
}
