using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;

namespace BrariVan.Common.Unity
{
    /// <summary>
    /// Base for container-backed factories. It receives the build context after construction so it
    /// can keep the registration name it was requested under.
    /// </summary>
    internal abstract class BaseUnityServiceProvider<TResult> : IContextInjectionTarget
    {
        private readonly IUnityContainer _container;
        private string _dependencyName;

        internal BaseUnityServiceProvider(IUnityContainer container)
        {
            Guard.ArgumentIsNotNull(container, nameof(container));
            _container = container;
        }

        /// <summary>
        /// Gets the Unity container.
        /// </summary>
        public IUnityContainer Container => _container;

        /// <summary>
        /// When resolving an unregistered container, Unity builds an anonymous registration. 
        /// This property returns the name which Unity assigned to it.
        /// </summary>
        public string DependencyName => _dependencyName;

        /// <summary>
        /// Resolves the result under the name this provider was requested with, so a named
        /// provider gives the same-named registration.
        /// </summary>
        protected TResult GetService(params ResolverOverride[] overrides)
        {
            return (TResult)_container.Resolve(typeof(TResult), _dependencyName, overrides);
        }

        #region IContextInjectionTarget

        IBuilderContext IContextInjectionTarget.Context
        {
            set
            {
                // A null context, or a key without a name, leaves any earlier name in place.
                if (value?.OriginalBuildKey != null && value.OriginalBuildKey.Name != null)
                {
                    _dependencyName = value.OriginalBuildKey.Name;
                }
            }
        }

        #endregion IContextInjectionTarget
    }
}
