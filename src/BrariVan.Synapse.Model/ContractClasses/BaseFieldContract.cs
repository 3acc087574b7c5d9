/*
 * Implements the plain IField members: Name, Description and Attributes return null, Accept leaves
 * the visitor uncalled and Equals is false.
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
    internal abstract class BaseFieldContract : IField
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
        /// Accept makes no call back into the visitor, so a double dispatch through this object
        /// ends here and no Visit overload is chosen.
        /// </summary>
        void IField.Accept(IFieldVisitor visitor)
        {
        }

        bool IEquatable<IField>.Equals(IField other)
        {
            return default(bool);
        }
    }
}
