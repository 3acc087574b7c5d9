/*
 * Implements IEnumField: its IField members, Enumeration and DefaultValue all return null, and the
 * public HasDefaultValue returns false. Accept does not call the visitor, and Equals is false.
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
    internal abstract class BaseEnumFieldContract : IEnumField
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

        IEnumerationReference IEnumField.Enumeration
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// DefaultValue is null here and HasDefaultValue below is false, so the two agree that no
        /// default is set.
        /// </summary>
        string IEnumField.DefaultValue
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// This is declared public rather than as an explicit IEnumField member, so it can be read
        /// on the class itself without a cast.
        /// </summary>
        public bool HasDefaultValue
        {
            get
            {
                return default(bool);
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
