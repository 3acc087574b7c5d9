/*
 * Implements the base IAttribute members with fixed answers: Name and Description are null, Accept
 * does nothing and Equals is always false. Because they are explicit implementations, these
 * members are hidden unless the object is viewed as IAttribute.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Visitors;
    using System;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseAttributeContract : IAttribute
    {
        string IAttribute.Name
        {
            get
            {
                return null;
            }
        }

        string IAttribute.Description
        {
            get
            {
                return null;
            }
        }

        void IAttribute.Accept(IAttributeVisitor visitor)
        {
        }

        bool IEquatable<IAttribute>.Equals(IAttribute other)
        {
            return default(bool);
        }
    }
}
