/*
 * Implements INamespace with a null Name and Description and null sequences for Actions, Messages,
 * Enumerations and Attributes. Actions, Messages and Enumerations are the three entity kinds that
 * IEntityVisitor can visit. Equals returns false.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Aggregation;
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Entities;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseNamespaceContract : INamespace
    {
        /// <summary>
        /// Name here is a plain string, whereas the entities the namespace holds expose Name as an
        /// INameReference through IStrongEntity.
        /// </summary>
        string INamespace.Name
        {
            get
            {
                return null;
            }
        }

        string INamespace.Description
        {
            get
            {
                return null;
            }
        }

        IEnumerable<IAction> INamespace.Actions
        {
            get
            {
                return null;
            }
        }

        IEnumerable<IMessage> INamespace.Messages
        {
            get
            {
                return null;
            }
        }

        IEnumerable<IEnumeration> INamespace.Enumerations
        {
            get
            {
                return null;
            }
        }

        IEnumerable<INamespaceAttribute> INamespace.Attributes
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Equals returns false without looking at any of the collections.
        /// </summary>
        bool IEquatable<INamespace>.Equals(INamespace other)
        {
            return default(bool);
        }
    }
}
