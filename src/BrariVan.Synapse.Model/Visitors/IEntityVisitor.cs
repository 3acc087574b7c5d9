using BrariVan.Synapse.Model.Entities;

namespace BrariVan.Synapse.Model.Visitors
{
    /// <summary>
    /// Base entity visitor
    /// </summary>
    public interface IEntityVisitor
    {
        /// <summary>
        /// Visit <see cref="IAction"/> entity
        /// </summary>
        void Visit(IAction entity);
        
        /// <summary>
        /// Visit <see cref="IMessage"/> entity
        /// </summary>
        void Visit(IMessage entity);

        /// <summary>
        /// Visit <see cref="IEnumeration"/> entity
        /// </summary>
        void Visit(IEnumeration entity);
    }
}
