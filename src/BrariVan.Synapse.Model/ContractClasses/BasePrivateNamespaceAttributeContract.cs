/*
 * Implements IPrivateNamespaceAttribute, which adds a set of application references to the
 * IAttribute members. Here that set, Name and Description are null, Accept does nothing and Equals
 * is false.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.References;
    using BrariVan.Synapse.Model.Visitors;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BasePrivateNamespaceAttributeContract : IPrivateNamespaceAttribute
    {
        /// <summary>
        /// Applications is null rather than empty, so no application reference is listed for this
        /// attribute.
        /// </summary>
        IEnumerable<IApplicationReference> IPrivateNamespaceAttribute.Applications
        {
            get
            {
                return null;
            }
        }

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
