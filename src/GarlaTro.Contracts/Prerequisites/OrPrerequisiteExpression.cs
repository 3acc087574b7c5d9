using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Helpers;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary> Represents the logical 'OR' prerequisite expression. </summary>
    [Serializable]
    [DataContract(Name = "OrPrerequisite")]
    [ImmutableObject(true)]
    public sealed class OrPrerequisiteExpression : BasePrerequisiteExpression, IEquatable<OrPrerequisiteExpression>
    {
        /// <summary>
        /// Both operands are required and serialized in a fixed left-then-right order.
        /// </summary>
        [DataMember(Name = "left", IsRequired = true, Order = 0)]
        private readonly BasePrerequisiteExpression _left;
        [DataMember(Name = "right", IsRequired = true, Order = 1)]
        private readonly BasePrerequisiteExpression _right;

        /// <summary> Initializes a new instance of the OrPrerequisiteExpression class. </summary>
        /// <param name="left"> Left prerequisite. </param>
        /// <param name="right"> Right prerequisite. </param>
        /// <exception cref="System.ArgumentException"> 
        /// When left is <see langword="null"/>.
        /// or
        /// When right is <see langword="null"/>.
        /// </exception>
        public OrPrerequisiteExpression(BasePrerequisiteExpression left, BasePrerequisiteExpression right)
        {
            // Both operands are used without further checks by Accept, GetHashCode and ToString,
            // so null is rejected up front.
            Guard.ArgumentIsNotNull(left, nameof(left));
            Guard.ArgumentIsNotNull(right, nameof(right));

            _left = left;
            _right = right;
        }

        /// <summary> Gets the left prerequisite expression. </summary>
        public BasePrerequisiteExpression Left
        {
            get
            {
                return _left;
            }
        }

        /// <summary> Gets the right prerequisite expression. </summary>
        public BasePrerequisiteExpression Right
        {
            get
            {
                return _right;
            }
        }

        #region BasePrerequisiteExpression Members

        /// <summary> Accepts the visitor. </summary>
        /// <param name="visitor">Prerequisite expression visitor</param>
        /// <exception cref="System.ArgumentNullException">visitor</exception>
        public override void Accept(IPrerequisiteExpressionVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            // When VisitEnter returns false neither operand is visited and VisitLeave is not
            // raised.
            if (visitor.VisitEnter(this))
            {
                // Left is always visited before right, so visitors that build output see operands
                // in source order.
                Left.Accept(visitor);
                Right.Accept(visitor);
                visitor.VisitLeave(this);
            }
        }

        /// <summary> Accepts the visitor. </summary>
        /// <param name="visitor">Metadata visitor.</param>
        /// <exception cref="System.ArgumentNullException">visitor</exception>
        public override void Accept(IMetadataVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            // The metadata walk has no node for the "or" itself; it reports the operand metadata,
            // left then right.
            _left.Accept(visitor);
            _right.Accept(visitor);
        }

        #endregion

        #region IEquatable<OrPrerequisiteExpression> Members

        /// <summary> Determines whether the <see cref="OrPrerequisiteExpression"/> equals the object. </summary>
        /// <param name="obj"> <see cref="OrPrerequisiteExpression"/> object to compare. </param>
        /// <returns> True if other object equals current object; otherwise, false. </returns>
        public override bool Equals(Object obj)
        {
            return Equals(obj as OrPrerequisiteExpression);
        }

        /// <summary> Determines whether the <see cref="OrPrerequisiteExpression"/> equals the object. </summary>
        /// <param name="other"> <see cref="OrPrerequisiteExpression"/> object to compare. </param>
        /// <returns> True if other object equals current object; otherwise, false. </returns>
        public bool Equals(OrPrerequisiteExpression other)
        {
            // Operands are compared by their own Equals, and the order matters: (a | b) is not
            // equal to (b | a).
            return other != null
                && object.Equals(other._left, _left) && object.Equals(other._right, _right);
        }

        /// <summary> Gets the hash code value. </summary>
        /// <returns> Hash code value. </returns>
        public override int GetHashCode()
        {
            // The operands are hashed in the order right then left; equal instances still get
            // equal hashes because equality fixes both operands.
            return HashCodeHelper.GetHashCode(_right, _left);
        }

        #endregion

        #region object Members

        /// <summary> Returns a string that represents the current object. </summary>
        /// <returns> A string that represents the current object. </returns>
        public override string ToString()
        {
            // A two-operand "or" prints as "(True | True)"; the parentheses keep nested
            // expressions unambiguous.
            return string.Format(CultureInfo.InvariantCulture, "({0} | {1})", _left, _right);
        }

        #endregion
    }
}
