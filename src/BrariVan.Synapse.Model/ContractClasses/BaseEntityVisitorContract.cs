namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Entities;
    using BrariVan.Synapse.Model.Visitors;
    using System.Diagnostics.CodeAnalysis;
    /// <summary>
    /// Placeholder base for IEntityVisitor contracts; the action, message and enumeration overloads
    /// are all empty.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal abstract class BaseEntityVisitorContract : IEntityVisitor
    {
        void IEntityVisitor.Visit(IAction entity)
        {
        }

        void IEntityVisitor.Visit(IMessage entity)
        {
        }

        void IEntityVisitor.Visit(IEnumeration entity)
        {
        }
    }
}
