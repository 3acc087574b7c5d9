/*
 * Implements ICollectionField, which adds Entry to the IField members. Every property returns
 * null, Accept ignores the visitor and Equals returns false.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Fields;
    using BrariVan.Synapse.Model.Visitors;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseCollectionFieldContract : ICollectionField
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
        /// Entry is the only member beyond those of IField. Here it is null, so code that reads it
        /// through this class gets no nested IField to descend into.
        /// </summary>
        IField ICollectionField.Entry
        {
            get
            {
                return null;
            }
        }

        void IField.Accept(IFieldVisitor visitor)
        {
        }

        bool IEquatable<IField>.Equals(IField other)
        {
            return default(bool);
        }
    }
}
