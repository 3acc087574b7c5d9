using BrariVan.Synapse.Model.Visitors;
using System;

namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// Base interface for attribute
    /// </summary>
    public interface IAttribute : IEquatable<IAttribute>
    {
        /// <summary>
        /// Attribute name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Attribute description
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Entry point for visitor to work with attribute class
        /// </summary>
        /// <param name="visitor">Visitor</param>
        void Accept(IAttributeVisitor visitor);
    }
}
