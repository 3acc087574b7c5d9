using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Visitors;
using System;
using System.Collections.Generic;

namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Message field reference
    /// </summary>
    public interface IField : IEquatable<IField>
    {
        /// <summary>
        /// Field name
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Field description
        /// </summary>
        String Description { get; }

        /// <summary>
        /// Attributes
        /// </summary>
        IEnumerable<IFieldAttribute> Attributes { get; }

        /// <summary>
        /// Call back for a visitor
        /// </summary>
        /// <param name="visitor">Visitor</param>
        void Accept(IFieldVisitor visitor);
    }
}
