using BrariVan.Synapse.Model.Visitors;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Model.Entities
{
    /// <summary>
    /// Named entity has a reference for the name and a description.
    /// </summary>
    public interface IStrongEntity
    {
        /// <summary>
        /// Entity name. Entity name could be of simple or complex type depending 
        /// on entity namespace.
        /// </summary>
        INameReference Name { get; }

        /// <summary>
        /// Entity description
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Call back for a visitor. Used by visitor to decide what it's visiting, since
        /// this is a safe way of example instead of casting.
        /// </summary>
        /// <param name="visitor">Visitor</param>
        void Accept(IEntityVisitor visitor);
    }
}
