using System.Collections.Generic;

namespace GarlaTro.Contracts.Configuration
{
    /// <summary>
    /// Provides access to the metadata configuration of an module.
    /// </summary>
    public interface IModuleConfiguration
    {
        /// <summary>
        /// Gets the source of the configuration.
        /// </summary>
        string Source { get; }

        /// <summary>
        /// Gets the metadata configurations.
        /// </summary>
        IEnumerable<IProviderConfiguration> Metadata { get; }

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
