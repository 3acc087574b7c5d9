/*
 * Implements IEnumeration with fixed answers: Entries, Attributes, Name and Description are null,
 * Accept never reaches the visitor and Equals is false. Name and Description come from
 * IStrongEntity and Equals comes from IEquatable<IEnumeration>, so the class answers through three
 * interfaces.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Entities;
    using BrariVan.Synapse.Model.References;
    using BrariVan.Synapse.Model.Visitors;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseEnumerationContract : IEnumeration
    {
        /// <summary>
        /// Entries is null rather than an empty sequence, so callers see no entries at all rather
        /// than a zero-length list.
        /// </summary>
        IEnumerable<IEnumerationEntry> IEnumeration.Entries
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

        IEnumerable<IEnumerationAttribute> IEnumeration.Attributes
        {
            get
            {
                return null;
            }
        }

        void IStrongEntity.Accept(IEntityVisitor visitor)
        {
        }

        bool IEquatable<IEnumeration>.Equals(IEnumeration other)
        {
            return default(bool);
        }
    }
}
