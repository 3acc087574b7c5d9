using System.Collections.Generic;

namespace GarlaTro.Contracts.Configuration
{
    /// <summary>
    /// Provides access to the configuration of an application.
    /// </summary>
    public interface IApplicationConfiguration
    {
        /// <summary>
        /// Gets the source of the configuration.
        /// </summary>
        string Source { get; }

        /// <summary>
        /// Gets the required modules.
        /// </summary>
        IList<IModuleConfiguration> Modules { get;}
    }
}
