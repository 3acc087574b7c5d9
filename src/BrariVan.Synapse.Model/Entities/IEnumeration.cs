using System;
using System.Collections.Generic;
using BrariVan.Synapse.Model.Attributes;

namespace BrariVan.Synapse.Model.Entities
{
    /// <summary>
    /// Enumeration
    /// </summary>
    public interface IEnumeration : IStrongEntity, IEquatable<IEnumeration>
    {
        /// <summary>
        /// Pairs of enumerated names with their documented ints. Since C# limits list of
        /// acceptable enumeration types list, all names must be intable.
        /// </summary>
        IEnumerable<IEnumerationEntry> Entries { get; }

        /// <summary>
        /// List of all attributes attached to enumeration
        /// </summary>
        IEnumerable<IEnumerationAttribute> Attributes { get; }
    }
}
