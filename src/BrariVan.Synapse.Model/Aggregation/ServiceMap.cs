using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Entities;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    ///     Represents a mapping for exported and imported contracts
    ///     reflecting the flow of contracts between the services in an eco-scape.
    /// </summary>
    public sealed class ServiceMap : IServiceMap
    {
        /// <summary>
        ///     Constructs an instance of <see cref="IServiceMap"/> with the supplied values.
        /// </summary>
        public ServiceMap(IEnumerable<IServiceMapEntry> entries)
        {
            // Entries is stored by reference and must not be null, since Equals and GetHashCode
            // enumerate it.
            Entries = entries;
        }

        /// <summary>
        ///     Gets the list of map entries.
        /// </summary>
        public IEnumerable<IServiceMapEntry> Entries { get; private set; }

        /// <summary>
        ///     Determines if this instance is equal to another.
        /// </summary>
        /// <param name="obj">A reference to a possible another instance to test equality with.</param>
        /// <returns>A value of true if the instances are equal (though not necessarily the same instance).</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as IServiceMap);
        }
        /// <summary>
        ///     Determines if this instance is equal to another.
        /// </summary>
        /// <param name="other">A reference to a possible another instance to test equality with.</param>
        /// <returns>A value of true if the instances are equal (though not necessarily the same instance).</returns>
        public bool Equals(IServiceMap other)
        {
            if (other == null)
                return false;
            // Two maps holding the same entries in any order are equal; an empty map equals only
            // another empty map.
            return Entries.SequenceContentEquals(other.Entries);
        }
        /// <summary>
        ///     Gets the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash ignores entry order so that maps equal under Equals also hash alike.
            return Entries.GetHashCodeRegardlessOrder();
        }
    }
}
