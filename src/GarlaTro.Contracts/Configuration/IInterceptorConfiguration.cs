namespace GarlaTro.Contracts.Configuration
{
    /// <summary>
    /// Provides acess to the interceptor configuration
    /// </summary>
    public interface IInterceptorConfiguration
    {
        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        string TypeName { get; }
    }
}
