using System;

namespace BrariVan.Synapse.Model.References
{
    /// <summary>
    /// Reference to an instance of a broker
    /// </summary>
    public interface IBrokerReference : IEquatable<IBrokerReference>
    {
        /// <summary>
        /// ID of a broker instance
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Machine name
        /// </summary>
        string MachineName { get; }
    }
}
