namespace BrariVan.Common
{
    using System;
    using JetBrains.Annotations;

    /// <summary>
    /// Service provider which returns a service resolved by a delegate.
    /// </summary>
    /// <typeparam name="T">The type of service to return.</typeparam>
    public sealed class DelegateServiceProvider<T> : IServiceProvider<T>
    {
        /// <summary>
        /// The service factory.
        /// </summary>
        private readonly Func<T> _factory;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateServiceProvider{T}" /> class.
        /// </summary>
        /// <param name="factory">The service factory.</param>
        public DelegateServiceProvider([NotNull] Func<T> factory)
        {
            Guard.ArgumentIsNotNull(factory, "factory");

            _factory = factory;
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <returns>The service.</returns>
        public T GetService()
        {
            // The factory runs on every call with no caching, so each call may return a new
            // instance, and any factory exception reaches the caller.
            return _factory();
        }
    }
}
