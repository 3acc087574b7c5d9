using System;

namespace BrariVan.Synapse.Model.References
{
    /// <summary>
    /// Reference to entity. Defines entity location even outside current namespace and entity name.
    /// Uses positional notation to address entity and full name to define
    /// one.
    /// </summary>
    public interface IStrongReference : IEquatable<IStrongReference>
    {
        /// <summary>
        /// Namespace where entity is defined
        /// </summary>
        string Namespace { get; }

        /// <summary>
        /// Entity name, could be simple or complex
        /// </summary>
        INameReference Name { get; }
    }
}
