namespace GarlaTro.Contracts.InstanceContexts
{
    using System.Threading.Tasks;
    using BrariVan.Common;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    /// Resolution context
    /// </summary>
    public interface IResolutionContext : IInstanceContext
    {
        /// <summary>
        /// Gets the value from the cache and if not found 
        /// uses the <paramref name="factory"/> to create one
        /// and cache it.
        /// </summary>
        /// <typeparam name="T">The type of item cached.</typeparam>
        /// <param name="factory">The factory.</param>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <returns>
        /// An instance of <typeparamref name="T"/>.
        /// </returns>
        T GetOrAdd<T>(IFactory<T> factory, BasePrerequisite prerequisite);

        /// <summary>
        /// Gets the value from the cache and if not found 
        /// uses the <paramref name="factory"/> to create one
        /// and cache it.
        /// </summary>
        /// <typeparam name="T">The type of item cached.</typeparam>
        /// <param name="factory">The factory.</param>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <returns>
        /// An instance of <typeparamref name="T"/>.
        /// </returns>
        Task<T> GetOrAddAsync<T>(IFactory<Task<T>> factory, BasePrerequisite prerequisite);

        /// <summary>
        /// Adds the specified value to the cache.
        /// </summary>
        /// <typeparam name="T">The type of item cached.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <param name="value">The value.</param>
        void Add<T>(BasePrerequisite prerequisite, T value);

        /// <summary>
        /// Tries to get the value from the cache.
        /// </summary>
        /// <typeparam name="T">The type of item cached.</typeparam>
        /// <param name="prerequisite">The prerequisite.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <see langword="true"/> if a cached value was found otherwise <see langword="false"/>.
        /// </returns>
        bool TryGet<T>(BasePrerequisite prerequisite, out T value);

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A <see cref="IResolutionContext"/> clone.</returns>
        IResolutionContext Clone();
    }
}
