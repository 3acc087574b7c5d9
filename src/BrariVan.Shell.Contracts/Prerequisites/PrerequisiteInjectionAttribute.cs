/*
 * Unity parameter attribute whose resolver fills the parameter from the prerequisite repository.
 * CreateResolver hands Unity a policy built from the parameter type and Key. At build time the
 * policy resolves IPrerequisiteRepository from the container and picks a value provider from the
 * parameter's runtime type. It then asks that provider for a plain or a string-keyed prerequisite,
 * depending on whether Key was set. Array and IEnumerable<T> parameters go through the collection
 * provider, and every other type goes through the single-value provider.
 */
using System;
using System.Collections.Generic;
using BrariVan.Common;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class PrerequisiteInjectionAttribute : DependencyResolutionAttribute
    {
        /// <summary>
        /// Null selects the unkeyed prerequisites; any other value, including an empty string,
        /// selects the keyed ones.
        /// </summary>
        public string Key { get; set; }

        public override IDependencyResolverPolicy CreateResolver(Type typeToResolve)
        {
            return new PrerequisiteInjectionDependencyResolverPolicy(typeToResolve, Key);
        }
    }

    internal sealed class PrerequisiteInjectionDependencyResolverPolicy : IDependencyResolverPolicy
    {
        /// <summary>
        /// Non-generic facade that lets the policy call providers created by reflection without
        /// knowing their element type; results come back as object.
        /// </summary>
        private interface IPrerequisiteRepositoryValueProvider
        {
            object GetValue(IPrerequisiteRepository repository);

            object GetValue(IPrerequisiteRepository repository, string key);
        }

        private sealed class RepositoryValueProvider<T> : IPrerequisiteRepositoryValueProvider
        {
            public object GetValue(IPrerequisiteRepository repository)
            {
                return repository.GetValue<T>(new Prerequisite<T>());
            }

            public object GetValue(IPrerequisiteRepository repository, string key)
            {
                return repository.GetValue<T>(new KeyedPrerequisite<string, T>(key));
            }
        }

        /// <summary>
        /// The collection lookup prefers a registered IEnumerable&lt;T&gt; prerequisite and falls
        /// back to the multiple-prerequisite lookup typed as T[] only when that is not registered.
        /// </summary>
        private sealed class RepositoryArrayValueProvider<T> : IPrerequisiteRepositoryValueProvider
        {
            public object GetValue(IPrerequisiteRepository repository)
            {
                var enumerablePrerequisite = new Prerequisite<IEnumerable<T>>();
                if (repository.IsRegistered(enumerablePrerequisite))
                {
                    return repository.GetValue<IEnumerable<T>>(enumerablePrerequisite);
                }

                Prerequisite<T[]> prerequisite = new MultiplePrerequisite<T>();
                return repository.GetValue<T[]>(prerequisite);
            }

            public object GetValue(IPrerequisiteRepository repository, string key)
            {
                var enumerableKeyedPrerequisite = new KeyedPrerequisite<string, IEnumerable<T>>(key);
                if (repository.IsRegistered(enumerableKeyedPrerequisite))
                {
                    return repository.GetValue<IEnumerable<T>>(enumerableKeyedPrerequisite);    
                }

                // Keyed fallback. For example, with Key "x" and element type string, the provider
                // first tries KeyedPrerequisite<string, IEnumerable<string>>("x") and then
                // KeyedMultiplePrerequisite<string, string>("x").
                Prerequisite<T[]> prerequisite = new KeyedMultiplePrerequisite<string, T>(key);
                return repository.GetValue<T[]>(prerequisite);
            }
        }

        private readonly Type _typeToResolve;
        private readonly string _prerequisiteKey;

        public PrerequisiteInjectionDependencyResolverPolicy(Type typeToResolve, string prerequisiteKey)
        {
            Guard.ArgumentIsNotNull(typeToResolve, "typeToResolve");
            _typeToResolve = typeToResolve;
            _prerequisiteKey = prerequisiteKey;
        }

        public object Resolve(IBuilderContext context)
        {
            // The repository comes from the current build context on every Resolve call, and a new
            // provider is created for each call as well.
            var repository = context.NewBuildUp<IPrerequisiteRepository>();

            var valueProvider = CreateValueProvider(_typeToResolve);
            if (_prerequisiteKey != null)
            {
                return valueProvider.GetValue(repository, _prerequisiteKey);
            }
            else
            {
                return valueProvider.GetValue(repository);
            }
        }

        /// <summary>
        /// MakeGenericType is needed because the parameter type is known only at runtime. For
        /// example, int[] and IEnumerable&lt;int&gt; both yield
        /// RepositoryArrayValueProvider&lt;int&gt;. List&lt;int&gt; matches neither test, because
        /// the second test compares the exact definition IEnumerable&lt;&gt;, so it yields
        /// RepositoryValueProvider&lt;List&lt;int&gt;&gt;.
        /// </summary>
        private IPrerequisiteRepositoryValueProvider CreateValueProvider(Type type)
        {
            if (type.IsArray)
            {
                return (IPrerequisiteRepositoryValueProvider)
                    Activator.CreateInstance(typeof(RepositoryArrayValueProvider<>).MakeGenericType(type.GetElementType()));
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                return (IPrerequisiteRepositoryValueProvider)
                    Activator.CreateInstance(typeof (RepositoryArrayValueProvider<>).MakeGenericType(type.GetGenericArguments()[0]));
            }

            return (IPrerequisiteRepositoryValueProvider)
                Activator.CreateInstance(typeof (RepositoryValueProvider<>).MakeGenericType(type));
        }
    }
}
