/*
 * Implements IStrongReference explicitly with placeholder members: Namespace and Name return null,
 * and Equals returns false for any argument, even the same instance.
 */
using BrariVan.Synapse.Model.References;
using System.Diagnostics.CodeAnalysis;
using System;

namespace BrariVan.Synapse.Model.ContractClasses
{
    [ExcludeFromCodeCoverage]
#pragma warning disable 660,661 // Does not need to implement == and !=
    internal abstract class BaseStrongReferenceContract : IStrongReference
#pragma warning restore 660,661
    {
        string IStrongReference.Namespace => null;

        INameReference IStrongReference.Name => null;

        bool IEquatable<IStrongReference>.Equals(IStrongReference other)
        {
            return false;
        }
    }
}
