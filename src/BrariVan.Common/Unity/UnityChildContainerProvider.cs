using Microsoft.Practices.Unity;

namespace BrariVan.Common.Unity
{
    /// <summary>
    /// Provides Unity child container.
    /// </summary>
    internal class UnityChildContainerProvider
    {
        /// <summary>
        /// The child is created once in the constructor, and every call returns that same child.
        /// Registrations added to it stay out of the parent container.
        /// </summary>
        private readonly IUnityContainer _childContainer;

        /// <summary>
        /// Creates an instance of <see cref="UnityChildContainerProvider"/>.
        /// </summary>
        /// <param name="container">The Unity container. A child container will be created for it.</param>
        [InjectionConstructor]
        public UnityChildContainerProvider(IUnityContainer container)
        {
            Guard.ArgumentIsNotNull(container, nameof(container));
            _childContainer = container.CreateChildContainer();
        }

        /// <summary>
        /// Returns an instance of <see cref="IUnityContainer"/>.
        /// </summary>
        public IUnityContainer GetChildContainer()
        {
            return _childContainer;
        }
    }
}
