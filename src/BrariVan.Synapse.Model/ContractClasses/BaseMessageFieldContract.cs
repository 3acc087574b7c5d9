/*
 * Implements IMessageField, whose extra member Message is a message reference. All properties
 * return null, Accept ignores the visitor and Equals is false.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Fields;
    using BrariVan.Synapse.Model.References;
    using BrariVan.Synapse.Model.Visitors;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseMessageFieldContract : IMessageField
    {
        string IField.Name
        {
            get
            {
                return null;
            }
        }

        string IField.Description
        {
            get
            {
                return null;
            }
        }

        IEnumerable<IFieldAttribute> IField.Attributes
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Message returns null, so there is no IMessageReference to resolve, for example through
        /// IMetadataDictionary.GetMessage.
        /// </summary>
        IMessageReference IMessageField.Message
        {
            get
            {
                return null;
            }
        }

        void IField.Accept(IFieldVisitor visitor)
        {
        }

        /// <summary>
        /// Equals is typed to IField rather than IMessageField, and it returns false for any
        /// argument.
        /// </summary>
        bool IEquatable<IField>.Equals(IField other)
        {
            return default(bool);
        }
    }
}
