using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Common.Helpers;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary> Represents the negation of the prerequisite expression. </summary>
    [Serializable]
    [DataContract(Name = "NotPrerequisite")]
    [ImmutableObject(true)]
    public sealed class NotPrerequisiteExpression : BasePrerequisiteExpression, IEquatable<NotPrerequisiteExpression>
    {
        /// <summary>
        /// The operand is required in the data contract, matching the non-null rule the constructor
        /// enforces.
        /// </summary>
        [DataMember(Name = "expression", IsRequired = true, Order = 0)]
        private readonly BasePrerequisiteExpression _expression;

        /// <summary> Initializes a new instance of the NotPrerequisiteExpression class. </summary>
        /// <param name="expression"> Prerequisite expression. </param>
        public NotPrerequisiteExpression(BasePrerequisiteExpression expression)
        {
            // A null operand would break Accept, GetHashCode and ToString, which use it without
            // checks.
            Guard.ArgumentIsNotNull(expression, nameof(expression));

            _expression = expression;
        }

        /// <summary> Gets the prerequisite expression. </summary>
        public BasePrerequisiteExpression Expression
        {
            get
            {
                return _expression;
            }
        }

        #region BasePrerequisiteExpression Members.

        /// <summary> Accepts the visitor. </summary>
        /// <param name="visitor"> Prerequisite expression visitor. </param>
        public override void Accept(IPrerequisiteExpressionVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            // When VisitEnter returns false the operand is not visited and VisitLeave is not
            // raised.
            if (visitor.VisitEnter(this))
            {
                _expression.Accept(visitor);
                visitor.VisitLeave(this);
            }
        }

        /// <summary> Accepts the visitor. </summary>
        /// <param name="visitor"> Metadata source. </param>
        public override void Accept(IMetadataVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            // The metadata walk passes straight through to the operand; negation adds no metadata
            // node of its own.
            _expression.Accept(visitor);
        }

        #endregion

        #region IEquatable<NotPrerequisiteExpression> Members.

        /// <summary> Determines whether the <see cref="NotPrerequisiteExpression"/> equals the object. </summary>
        /// <param name="obj"> <see cref="NotPrerequisiteExpression"/> object to compare. </param>
        /// <returns> True if other object equals current object; otherwise, false. </returns>
        public override bool Equals(Object obj)
        {
            return Equals(obj as NotPrerequisiteExpression);
        }

        /// <summary> Determines whether the <see cref="NotPrerequisiteExpression"/> equals the object. </summary>
        /// <param name="other"> <see cref="NotPrerequisiteExpression"/> object to compare. </param>
        /// <returns> True if other object equals current object; otherwise, false. </returns>
        public bool Equals(NotPrerequisiteExpression other)
        {
            // The operand is compared by its own Equals, so two negations of separately built but
            // equal operands are equal.
            return other != null && object.Equals(_expression, other._expression);
        }

        #endregion

        #region object Members.

        /// <summary> Gets the hash code value. </summary>
        /// <returns> Hash code value. </returns>
        public override int GetHashCode()
        {
            // The extra argument gives a negation a hash different from that of its bare operand.
            return HashCodeHelper.GetHashCode(_expression, 1);
        }

        /// <summary> Returns a string that represents the current object. </summary>
        /// <returns> A string that represents the current object. </returns>
        public override string ToString()
        {
            // Invariant culture keeps the text form stable whatever the thread culture is, for
            // example "!True".
            return string.Format(CultureInfo.InvariantCulture, "!{0}", _expression);
        }

        #endregion
    }
}
