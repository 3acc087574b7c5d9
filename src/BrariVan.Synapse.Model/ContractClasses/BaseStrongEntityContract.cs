/*
 * Implements IStrongEntity explicitly with inert members: Name and Description return null, and
 * Accept returns without calling any visitor method, so no traversal happens through it.
 */
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.Visitors;
using System.Diagnostics.CodeAnalysis;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Model.ContractClasses
{
    [ExcludeFromCodeCoverage]
#pragma warning disable 660,661 // Does not need to implement == and !=
    internal abstract class BaseStrongEntityContract : IStrongEntity
#pragma warning restore 660,661
    {
        INameReference IStrongEntity.Name => null;

        string IStrongEntity.Description => null;

        void IStrongEntity.Accept(IEntityVisitor visitor)
        {
        }
    }
}
