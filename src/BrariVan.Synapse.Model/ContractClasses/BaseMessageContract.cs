/*
 * Implements IMessage so that Fields, Attributes, Name and Description are all null, Accept does
 * nothing and Equals is false.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Entities;
    using BrariVan.Synapse.Model.Fields;
    using BrariVan.Synapse.Model.References;
    using BrariVan.Synapse.Model.Visitors;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseMessageContract : IMessage
    {
        /// <summary>
        /// Fields is null instead of an empty sequence, so a consumer that enumerates it through
        /// this class gets null rather than zero fields.
        /// </summary>
        IEnumerable<IField> IMessage.Fields
        {
            get
            {
                return null;
            }
        }

        INameReference IStrongEntity.Name
        {
            get
            {
                return null;
            }
        }

        string IStrongEntity.Description
        {
            get
            {
                return null;
            }
        }

        IEnumerable<IMessageAttribute> IMessage.Attributes
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Accept belongs to IStrongEntity, the same member that BaseActionContract and
        /// BaseEnumerationContract implement, and like them it never calls the visitor.
        /// </summary>
        void IStrongEntity.Accept(IEntityVisitor visitor)
        {
        }

        bool IEquatable<IMessage>.Equals(IMessage other)
        {
            return default(bool);
        }
    }
}
