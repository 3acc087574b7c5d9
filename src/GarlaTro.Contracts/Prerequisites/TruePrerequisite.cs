using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary> Represents the true prerequisite expression. </summary>
    [Serializable]
    [DataContract(Name = "TruePrerequisite")]
    [ImmutableObject(true)]
    public sealed class TruePrerequisite : BasePrerequisiteExpression, IEquatable<TruePrerequisite>
    {
        /// <summary> The value. </summary>
        public static readonly BasePrerequisiteExpression Value = new TruePrerequisite();

        #region BasePrerequisiteExpression Members.

        /// <summary> Accepts the visitor. </summary>
        /// <param name="visitor"> Prerequisite expression visitor. </param>
        public override void Accept(IPrerequisiteExpressionVisitor visitor)
        {
            // A leaf: the visitor gets one Visit call, with no Enter/Leave pair.
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            // True has no operands, so nothing else is visited.
            visitor.Visit(this);
        }

        /// <summary> Accepts the visitor. </summary>
        /// <param name="visitor"> Metadata source. </param>
        public override void Accept(IMetadataVisitor visitor)
        {
        }
        #endregion

        #region IEquatable<TruePrerequisite> Members.

        /// <summary> Determines whether the <see cref="TruePrerequisite"/> equals the object. </summary>
        /// <param name="obj"> <see cref="TruePrerequisite"/> object to compare. </param>
        /// <returns> True if other object equals current object; otherwise, false. </returns>
        public override bool Equals(Object obj)
        {
            // Any two instances are equal, so a deserialized copy equals Value.
            return Equals(obj as TruePrerequisite);
        }

        /// <summary> Determines whether the <see cref="TruePrerequisite"/> equals the object. </summary>
        /// <param name="other"> <see cref="TruePrerequisite"/> object to compare. </param>
        /// <returns> True if other object equals current object; otherwise, false. </returns>
        public bool Equals(TruePrerequisite other)
        {
            // Every non-null TruePrerequisite is equal to every other, since the type carries no
            // state.
            return other != null;
        }

        #endregion

        #region object Members.

        /// <summary> Gets the hash code value. </summary>
        /// <returns> Hash code value. </returns>
        public override int GetHashCode()
        {
            // A constant hash matches the all-equal rule above.
            return 1;
        }

        /// <summary> Returns a string that represents the current object. </summary>
        /// <returns> A string that represents the current object. </returns>
        public override string ToString()
        {
            return "True";
        }

        #endregion
    }
}
