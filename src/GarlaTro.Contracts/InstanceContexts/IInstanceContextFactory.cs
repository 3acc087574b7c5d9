namespace GarlaTro.Contracts.InstanceContexts
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// The instance context factory interface to be implemented by the host.
    /// </summary>
    public interface IInstanceContextFactory
    {
        /// <summary>
        /// Creates a resolution scope.
        /// </summary>
        /// <returns>A <see cref="IInstanceContextScope"/>.</returns>
        IInstanceContextScope CreateResolutionScope();

        /// <summary>
        /// Creates a disposal scope.
        /// </summary>
        /// <param name="scheduler">The task scheduler.</param>
        /// <returns>A disposal context controller.</returns>
        IDisposalContextController CreateDisposalScope(TaskScheduler scheduler);

        /// <summary>
        /// Creates a disposal scope for the specified context key.
        /// </summary>
        /// <param name="contextKey">The context key.</param>
        /// <returns>A <see cref="IDisposalContextController"/>.</returns>
        IDisposalContextController CreateDisposalScope(InstanceContextKey contextKey);

        /// <summary>
        /// Creates a disposal scope for the specified context key.
        /// </summary>
        /// <param name="contextKey">The context key.</param>
        /// <param name="scheduler">The task scheduler.</param>
        /// <returns>A <see cref="IDisposalContextController"/>.</returns>
        IDisposalContextController CreateDisposalScope(InstanceContextKey contextKey, TaskScheduler scheduler);

        /// <summary>
        /// Creates a scope.
        /// </summary>
        /// <typeparam name="T">The instance context type.</typeparam>
        /// <param name="context">The context.</param>
        /// <returns>A <see cref="IInstanceContextScope"/>.</returns>
        IInstanceContextScope CreateScope<T>(T context) where T : IInstanceContext;

        /// <summary>
        /// Combines the specified scopes.
        /// </summary>
        /// <typeparam name="T1">The type of the scope.</typeparam>
        /// <typeparam name="T2">The type of the scope.</typeparam>
        /// <param name="scope1">The scope1.</param>
        /// <param name="scope2">The scope2.</param>
        /// <returns>A <see cref="IInstanceContextScope"/>.</returns>
        IInstanceContextScope Combine<T1, T2>(T1 scope1, T2 scope2)
            where T1 : IInstanceContextScope
            where T2 : IInstanceContextScope;

        /// <summary>
        /// Captures the scope.
        /// </summary>
        /// <returns>A <see cref="IInstanceContextScope"/>.</returns>
        IInstanceContextScope CaptureScope();

        /// <summary>
        /// Begins a resolution scope.
        /// </summary>
        /// <returns>A <see cref="IDisposable"/>.</returns>
        IDisposable BeginResolutionScope();
    }
}
