using System.Collections.Generic;

namespace GarlaTro.Contracts.Configuration
{
    /// <summary>
    /// Provides access to the context configuration of a metadata provider.
    /// </summary>
    public interface IProviderConfiguration
    {
        /// <summary>
        /// Gets the name of the type.
        /// </summary>
        string TypeName { get; }

        /// <summary>
        /// Gets the context configurations.
        /// </summary>
        IEnumerable<IContextConfiguration> Contexts { get; }

        /// <summary>
        /// Gets the interceptor configurations.
        /// </summary>
        IEnumerable<IInterceptorConfiguration> Interceptors { get; }
    }
}
