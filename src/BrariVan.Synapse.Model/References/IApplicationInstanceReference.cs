using System;

namespace BrariVan.Synapse.Model.References
{
    /// <summary>
    /// Reference to a broker application instance
    /// </summary>
    public interface IApplicationInstanceReference : IEquatable<IApplicationInstanceReference>
    {
        /// <summary>
        /// Reference to a broker instance created the reference
        /// </summary>
        IBrokerReference Broker { get; }

        /// <summary>
        /// Reference to an application and network location
        /// </summary>
        IApplicationReference Application { get; }

        /// <summary>
        /// Instance number
        /// </summary>
        int Instance { get; }

        /// <summary>
        /// True if application instance is a broker owned instance
        /// </summary>
        bool IsDefault { get; }
    }
}
