namespace GarlaTro.Contracts.InstanceContexts
{
    using System;

    /// <summary>
    /// Instance context scope.
    /// </summary>
    public interface IInstanceContextScope
    {
        /// <summary>
        /// Begins the scope.
        /// </summary>
        /// <returns>A <see cref="IDisposable"/>.</returns>
        IDisposable BeginScope();

        /// <summary>
        /// Begins the default scope.
        /// </summary>
        /// <returns>A <see cref="IDisposable"/>.</returns>
        IDisposable BeginDefaultScope();

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A <see cref="IInstanceContextScope"/>.</returns>
        IInstanceContextScope Clone();

        /// <summary>
        /// Tries to obtain the context identified by the <paramref name="contextKey"/>.
        /// </summary>
        /// <typeparam name="T">The type of instance context.</typeparam>
        /// <param name="contextKey">The context key.</param>
        /// <param name="context">The context.</param>
        /// <returns>
        /// <see langword="true"/> if the context was found; otherwise <see langword="false"/>.
        /// </returns>
        bool TryGetContext<T>(InstanceContextKey contextKey, out T context) where T : IInstanceContext;
    }
}
