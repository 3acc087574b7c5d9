/*
 * Gives IServiceProvider<T> consumers instances resolved from a child container rather than from
 * the container itself. The injected UnityChildContainerProvider owns the child. After the build,
 * the context setter records the name this provider was requested with, and GetService resolves T
 * under that name.
 */
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using System;

namespace BrariVan.Common.Unity
{
    internal class UnityChildServiceProvider<T> : IServiceProvider<T>, IContextInjectionTarget
    {
        private readonly UnityChildContainerProvider _unityChildContainerProvider;
        private string _dependencyName;

        [InjectionConstructor]
        public UnityChildServiceProvider(UnityChildContainerProvider unityChildContainerProvider)
        {
            Guard.ArgumentIsNotNull(unityChildContainerProvider, nameof(unityChildContainerProvider));
            _unityChildContainerProvider = unityChildContainerProvider;
        }

        /// <summary>
        /// Resolves the service from the child container, under the name this provider was
        /// requested with.
        /// </summary>
        public T GetService()
        {
            // If no name was recorded, _dependencyName stays null and the default registration of
            // T is resolved from the child.
            return (T)_unityChildContainerProvider.GetChildContainer().Resolve(typeof(T), _dependencyName);
        }

        #region IContextInjectionTarget

        IBuilderContext IContextInjectionTarget.Context
        {
            set
            {
                // The name UnityChild only selects this provider, so it is never passed on as T's
                // registration name.
                if (value?.OriginalBuildKey != null
                    && value.OriginalBuildKey.Name != null
                    && value.OriginalBuildKey.Name != "UnityChild")
                {
                    _dependencyName = value.OriginalBuildKey.Name;
                }
            }
        }

        #endregion IContextInjectionTarget
    }
}
