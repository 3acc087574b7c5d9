using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Common.Helpers;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Represents a prerequisite expression consisting of two prerequisites.
    /// </summary>
    [DataContract(Name = "AndPrerequisite")]
    [ImmutableObject(true)]
    [Serializable]
    public sealed class AndPrerequisiteExpression : BasePrerequisiteExpression, IEquatable<AndPrerequisiteExpression>
    {
        /// <summary>
        /// The first expression.
        /// </summary>
        [DataMember(Name = "left", IsRequired = true, Order = 0)]
        private readonly BasePrerequisiteExpression _left;

        /// <summary>
        /// The second expression.
        /// </summary>
        [DataMember(Name = "right", IsRequired = true, Order = 1)]
        private readonly BasePrerequisiteExpression _right;

        /// <summary>
        /// Initializes a new instance of the <see cref="AndPrerequisiteExpression"/> class.
        /// </summary>
        /// <param name="left">The left expression.</param>
        /// <param name="right">The right expression.</param>
        public AndPrerequisiteExpression(BasePrerequisiteExpression left, BasePrerequisiteExpression right)
        {
            Guard.ArgumentIsNotNull(left, "left");
            Guard.ArgumentIsNotNull(right, "right");

            _left = left;
            _right = right;
        }

        /// <summary>
        /// Gets the left expression.
        /// </summary>
        public BasePrerequisiteExpression Left
        {
            get
            {
                return _left;
            }
        }

        /// <summary>
        /// Gets the right expression.
        /// </summary>
        public BasePrerequisiteExpression Right
        {
            get
            {
                return _right;
            }
        }

        /// <summary>
        /// Folds the sequence from the left into a chain of AND nodes: [a, b, c] becomes ((a &amp;
        /// b) &amp; c), and a single item is returned as it is. An empty sequence yields
        /// TruePrerequisite.Value rather than null. A null item is not skipped; it fails the null
        /// guard in the constructor once a left side exists.
        /// </summary>
        public static BasePrerequisiteExpression Combine(IEnumerable<BasePrerequisiteExpression> prerequisites)
        {
            Guard.ArgumentIsNotNull(prerequisites, "prerequisites");

            BasePrerequisiteExpression result = null;

            foreach (var prerequisite in prerequisites)
            {
                result = (result != null) ? new AndPrerequisiteExpression(result, prerequisite) : prerequisite;
            }

            return result ?? TruePrerequisite.Value;
        }

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor to accept.</param>
        public override void Accept(IPrerequisiteExpressionVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");

            // VisitEnter decides whether the children are walked; VisitLeave is only called when
            // VisitEnter returned true. Left is always visited before right.
            if (visitor.VisitEnter(this))
            {
                this.Left.Accept(visitor);
                this.Right.Accept(visitor);
                visitor.VisitLeave(this);
            }
        }

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor to accept.</param>
        public override void Accept(IMetadataVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");

            // Metadata visitors get no enter or leave call for the AND node itself; only the two
            // operands are walked.
            this.Left.Accept(visitor);
            this.Right.Accept(visitor);
        }

        /// <summary>
        /// Compares two prerequisite expressions for equality.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as AndPrerequisiteExpression);
        }

        /// <summary>
        /// Compares two prerequisite expressions for equality.
        /// </summary>
        /// <param name="other">The prerequisite expression to compare.</param>
        public bool Equals(AndPrerequisiteExpression other)
        {
            // Equality is by the operands' own Equals. Two AND nodes built from equal but
            // distinct operands are therefore equal, consistent with GetHashCode.
            return (other != null) &&
                   (object.Equals(other._left, this._left)) &&
                   (object.Equals(other._right, this._right));
        }

        /// <summary>
        /// Gets the hashcode for the instance.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(this._left, this._right);
        }

        /// <summary>
        /// Converts the object to string for debug purposes.
        /// </summary>
        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "({0} & {1})", this._left, this._right);
        }
    }
}
