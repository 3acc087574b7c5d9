/*
 * Turns a set of prerequisites into deferred Unity container registrations. GetRegistrations walks
 * each prerequisite with a visitor, and the visitor appends an Action for each kind it supports.
 * Running an Action later registers a type whose value is produced at resolve time by asking the
 * prerequisite repository. Generic provider prerequisites choose their concrete type only at
 * resolve time, building a closed factory type by reflection from the type Unity asks for. Nothing
 * reaches the container until the caller runs the returned actions, each registration receiving
 * the options' text and, for keyed prerequisites, the key as its name.
 */
using System;
using System.Collections.Generic;
using BrariVan.Common.Unity;
using Microsoft.Practices.Unity;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Prerequisites;

namespace BrariVan.Common.MetadataProviders
{
    internal sealed class UnityRegistrationPrerequisiteProvider : IUnityMetadataRegistrator
    {
        /// <summary>
        /// Guards the arguments, lets every prerequisite accept the visitor, and returns the
        /// collected actions without running any of them.
        /// </summary>
        public Action[] GetRegistrations(IUnityContainer container, IPrerequisiteRepository repository, IEnumerable<BasePrerequisite> prerequisites)     {
            Guard.ArgumentIsNotNull(container, nameof(container));
            Guard.ArgumentIsNotNull(repository, nameof(repository));
            Guard.ArgumentIsNotNull(prerequisites, nameof(prerequisites));

            var visitor = new RegistrationCollectorVisitor(repository, container);

            foreach (var prerequisite in prerequisites)
            {
                prerequisite.Accept(visitor);
            }

            return visitor.Registrations;
        }

        /// <summary>
        /// Fixes the concrete T chosen at resolve time, so the repository is queried with a
        /// GenericPrerequisite&lt;T&gt; that carries the provider's options.
        /// </summary>
        private sealed class GenericValueFactory<T> : IFactory<IPrerequisiteRepository, object>
        {
            private readonly GenericProviderPrerequisite _prerequisite;

            public GenericValueFactory(GenericProviderPrerequisite prerequisite)
            {
                _prerequisite = prerequisite;
            }

            public object Create(IPrerequisiteRepository repository)
            {
                return repository.GetValue(new GenericPrerequisite<T>(_prerequisite.Options));
            }
        }

        /// <summary>
        /// Keyed counterpart of GenericValueFactory: the query keeps the provider's string key as
        /// well as its options.
        /// </summary>
        private sealed class KeyedGenericValueFactory<T> : IFactory<IPrerequisiteRepository, object>
        {
            private readonly KeyedGenericProviderPrerequisite<string> _prerequisite;

            public KeyedGenericValueFactory(KeyedGenericProviderPrerequisite<string> prerequisite)
            {
                _prerequisite = prerequisite;
            }

            public object Create(IPrerequisiteRepository repository)
            {
                return repository.GetValue(new KeyedGenericPrerequisite<string, T>(_prerequisite.Key, _prerequisite.Options));
            }
        }

        /// <summary>
        /// Collects one or two registration actions per supported prerequisite; the container and
        /// repository are captured by the actions and used only when they run or resolve.
        /// </summary>
        private sealed class RegistrationCollectorVisitor : BasePrerequisiteVisitor
        {
            private readonly IUnityContainer _container;
            private readonly IPrerequisiteRepository _repository;
            private readonly List<Action> _registrations = new List<Action>();

            public RegistrationCollectorVisitor(IPrerequisiteRepository repository, IUnityContainer container)
            {
                _repository = repository;
                _container = container;
            }

            /// <summary>
            /// Each read copies the list, so an array handed out earlier does not change when more
            /// actions are added.
            /// </summary>
            public Action[] Registrations => _registrations.ToArray();

            /// <summary>
            /// The generic check runs first and short-circuits; the result is true only when
            /// neither path added a registration.
            /// </summary>
            public override bool VisitEnter<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite)
            {
                return !TryAddGenericRegistration(prerequisite) && !TryAddRegistration(prerequisite);
            }

            public override bool VisitEnter<TKey, TPrerequisite>(KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
            {
                return !TryAddGenericRegistration(prerequisite) && !TryAddRegistration(prerequisite);
            }

            private bool TryAddGenericRegistration<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite)
            {
                // Only the exact GenericProviderPrerequisite type qualifies, not subclasses; one
                // flagged Multiple falls through to TryAddRegistration instead.
                if (prerequisite.GetType() != typeof(GenericProviderPrerequisite) || (prerequisite.Options & PrerequisiteOptions.Multiple) == PrerequisiteOptions.Multiple)
                {
                    return false;
                }

                // Casting through object is needed because the compiler cannot convert the generic
                // Prerequisite<TPrerequisite> to this concrete type directly.
                var genericProviderPrerequisite = (GenericProviderPrerequisite)(object)prerequisite;
                // The injection factory ignores the container and key and uses the type Unity is
                // resolving, so the value type is settled per resolve, not here.
                _registrations.Add(() => _container.RegisterType<TPrerequisite>(genericProviderPrerequisite.Options.ToString(), new InjectionFactory((container, type, key) => GetGenericValue(genericProviderPrerequisite, type))));

                return true;
            }

            private object GetGenericValue(GenericProviderPrerequisite prerequisite, Type type)
            {
                // For example, resolving type Foo builds GenericValueFactory<Foo> with the
                // prerequisite as constructor argument; its Create then asks the repository for
                // GenericPrerequisite<Foo>.
                var factory = (IFactory<IPrerequisiteRepository, object>)Activator.CreateInstance(typeof(GenericValueFactory<>).MakeGenericType(type), prerequisite);

                return factory.Create(_repository);
            }

            private bool TryAddGenericRegistration<TKey, TPrerequisite>(KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
            {
                // Only the exact string-keyed provider type without Multiple qualifies; other key
                // types fall through.
                if (prerequisite.GetType() != typeof(KeyedGenericProviderPrerequisite<string>) || (prerequisite.Options & PrerequisiteOptions.Multiple) == PrerequisiteOptions.Multiple)
                {
                    return false;
                }

                var genericProviderPrerequisite = (KeyedGenericProviderPrerequisite<string>)(object)prerequisite;
                // The key becomes the registration name, so providers with different keys coexist
                // under the same options text.
                var name = genericProviderPrerequisite.Key;
                _registrations.Add(() => _container.RegisterType<TPrerequisite>(name, genericProviderPrerequisite.Options.ToString(),  new InjectionFactory((container, type, key) => GetGenericValue(genericProviderPrerequisite, type))));

                return true;
            }

            private object GetGenericValue(KeyedGenericProviderPrerequisite<string> prerequisite, Type type)
            {
                var factory = (IFactory<IPrerequisiteRepository, object>)Activator.CreateInstance(typeof(KeyedGenericValueFactory<>).MakeGenericType(type), prerequisite);

                return factory.Create(_repository);
            }

            private bool TryAddRegistration<TPrerequisite>(Prerequisite<TPrerequisite> prerequisite)
            {
                // Container prerequisites are never registered here, leaving VisitEnter to return
                // true for them.
                if (typeof(TPrerequisite) == typeof(IUnityContainer))
                {
                    return false;
                }

                // Exact type match only; derived prerequisite types are left unregistered.
                if (prerequisite.GetType() != typeof(Prerequisite<TPrerequisite>))
                {
                    return false;
                }

                AddRegistration(prerequisite, null);

                return true;
            }

            private bool TryAddRegistration<TKey, TPrerequisite>(KeyedPrerequisite<TKey, TPrerequisite> prerequisite)
            {
                // Only plain string-keyed prerequisites qualify; this check is what makes the cast
                // of the key to string below valid.
                if (prerequisite.GetType() != typeof(KeyedPrerequisite<string, TPrerequisite>))
                {
                    return false;
                }

                AddRegistration(prerequisite, (string)(object)prerequisite.Key);

                return true;
            }

            private void AddRegistration<T>(Prerequisite<T> prerequisite, string name)
            {
                // A Multiple prerequisite is registered twice: as T under None, read from the
                // prerequisite itself, and as T[] under Multiple, read from the converted prerequisite.
                if ((prerequisite.Options & PrerequisiteOptions.Multiple) == PrerequisiteOptions.Multiple)
                {
                    // Converted once here and captured, so every later resolve of the array
                    // registration reuses the same converted prerequisite.
                    var multiplePrerequisite = prerequisite.ToMultiple();

                    _registrations.Add(() => _container.RegisterType<T>(name, PrerequisiteOptions.None.ToString(), new InjectionFactory(c => _repository.GetValue(prerequisite))));
                    _registrations.Add(() => _container.RegisterType<T[]>(name, PrerequisiteOptions.Multiple.ToString(), new InjectionFactory(c => _repository.GetValue(multiplePrerequisite))));

                    return;
                }

                // A non-Multiple prerequisite is registered once, under its options' text; unkeyed
                // ones pass a null name.
                _registrations.Add(() => _container.RegisterType<T>(name, prerequisite.Options.ToString(), new InjectionFactory(c => _repository.GetValue(prerequisite))));
            }
        }
    }
}
