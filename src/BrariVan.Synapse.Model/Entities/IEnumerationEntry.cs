using System;

namespace BrariVan.Synapse.Model.Entities
{
    /// <summary>
    /// Enumeration entry in a form of name - value pair.
    /// </summary>
    public interface IEnumerationEntry : IEquatable<IEnumerationEntry>
    {
        /// <summary>
        /// Entry name.
        /// </summary>
        String Name { get; }
        /// <summary>
        /// Entry value.
        /// </summary>
        Int32 Value { get; }
        /// <summary>
        /// Entry description.
        /// </summary>
        String Description { get; }
    }
}
