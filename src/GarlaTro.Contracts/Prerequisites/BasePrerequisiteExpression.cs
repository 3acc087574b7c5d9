using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Contracts.Prerequisites
{
    [DataContract]
    [ImmutableObject(true)]
    [Serializable]
    [KnownType(typeof(AndPrerequisiteExpression))]
    [KnownType(typeof(OrPrerequisiteExpression))]
    [KnownType(typeof(NotPrerequisiteExpression))]
    [KnownType(typeof(TruePrerequisite))]
    [KnownType(typeof(EmptyPrerequisite))]
    public abstract class BasePrerequisiteExpression : BaseMetadata
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BasePrerequisiteExpression"/> class.
        /// </summary>
        internal BasePrerequisiteExpression()
        {
        }

        /// <summary>
        /// Creates a prerequisite expression that represents the negation of another.
        /// </summary>
        /// <param name="prerequisite">The prerequisite to negotiate.</param>
        public static BasePrerequisiteExpression operator !(BasePrerequisiteExpression prerequisite)
        {
            // Negating null gives null, so an absent condition stays absent instead of becoming a
            // NOT node.
            if (prerequisite != null)
            {
                return new NotPrerequisiteExpression(prerequisite);
            }

            return null;
        }

        /// <summary>
        /// Creates a prerequisite expression representing a combination of two prerequisite with the logical AND operation.
        /// </summary>
        /// <param name="prerequisite1">The first prerequisite expression.</param>
        /// <param name="prerequisite2">The second prerequisite expression.</param>
        public static BasePrerequisiteExpression operator &(BasePrerequisiteExpression prerequisite1, BasePrerequisiteExpression prerequisite2)
        {
            // Null and the TruePrerequisite singleton are both treated as neutral for AND: the
            // other side is returned as it is, so True & x is x and null & null is null.
            if (IsEmpty(prerequisite1))
            {
                return prerequisite2;
            }

            if (!IsEmpty(prerequisite2))
            {
                return new AndPrerequisiteExpression(prerequisite1, prerequisite2);
            }

            return prerequisite1;
        }

        /// <summary>
        /// Creates a prerequisite expression representing a combination of two prerequisite with the logical OR operation.
        /// </summary>
        /// <param name="prerequisite1">The first prerequisite expression.</param>
        /// <param name="prerequisite2">The second prerequisite expression.</param>
        public static BasePrerequisiteExpression operator |(BasePrerequisiteExpression prerequisite1, BasePrerequisiteExpression prerequisite2)
        {
            // For OR, True is not neutral on either side. A True on either side still builds
            // an OR node, and only a null side is dropped.
            if (prerequisite1 == null)
            {
                return prerequisite2;
            }

            if (prerequisite2 != null)
            {
                return new OrPrerequisiteExpression(prerequisite1, prerequisite2);
            }

            return prerequisite1;
        }

        /// <summary>
        /// The check is by reference against the singleton, so another TruePrerequisite instance is
        /// not treated as empty.
        /// </summary>
        private static bool IsEmpty(BasePrerequisiteExpression prerequisite)
        {
            return (prerequisite == null) || (ReferenceEquals(prerequisite, TruePrerequisite.Value));
        }

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor to accept.</param>
        public abstract void Accept(IPrerequisiteExpressionVisitor visitor);
    }
}
