namespace GarlaTro.Contracts.InstanceContexts
{
    /// <summary>
    /// Provides access to a pre-requisite instance context.
    /// </summary>
    public interface IInstanceContext
    {
        /// <summary>
        /// Gets the cloned instance context key.
        /// </summary>
        InstanceContextKey ContextKey { get; }

        /// <summary>
        /// Clones this instance context.
        /// </summary>
        /// <returns>A cloned instance context.</returns>
        IInstanceContext Clone();
    }
}
