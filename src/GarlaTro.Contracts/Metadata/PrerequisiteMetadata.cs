namespace GarlaTro.Contracts.Metadata {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using BrariVan.Common;
    using BrariVan.Common.Helpers;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    ///     An object that encapsulates the prerequisite expression tree and its associated required prerequisites.
    /// Usually, a single instance of this class is associated with a single entity since it is the entity itself that has
    /// the prerequisite expression tree.
    /// </summary>
    [Serializable]
    [DataContract(Name = "PrerequisiteMetadata")]
    [ImmutableObject(true)]
    public sealed class PrerequisiteMetadata : BaseMetadata, IEquatable<PrerequisiteMetadata> {
        /// <summary>
        /// Uses the shared TruePrerequisite.Value instance, which IsEmpty compares by reference, so
        /// Empty always reports IsEmpty as true.
        /// </summary>
        public static readonly PrerequisiteMetadata Empty = new PrerequisiteMetadata(TruePrerequisite.Value, Enumerable.Empty<RequiredPrerequisite>());

        /// <summary>
        /// The data member names and orders are the serialized contract; renaming or reordering
        /// them breaks round-trips of already serialized data.
        /// </summary>
        [DataMember(Name = "prerequisites", Order = 0)]
        private readonly RequiredPrerequisite[] _prerequisites;

        [DataMember(Name = "expression", Order = 1)]
        private readonly BasePrerequisiteExpression _expression;

        /// <summary>
        ///     Constructs an instance of <see cref="PrerequisiteMetadata" />.
        /// </summary>
        /// <param name="prerequisite">The prerequisite which belongs to <see cref="Prerequisites" /> collection.</param>
        public PrerequisiteMetadata(RequiredPrerequisite prerequisite) {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // The expression is the shared true instance, but IsEmpty is still false because there
            // is one prerequisite.
            _expression = TruePrerequisite.Value;
            _prerequisites = new[] { prerequisite };
        }

        /// <summary>
        ///     Constructs an instance of <see cref="PrerequisiteMetadata" />.
        /// </summary>
        /// <param name="prerequisites">Zero or more prerequisites which belong to <see cref="Prerequisites" /> collection.</param>
        /// <param name="expression">The predicate expression tree.</param>
        public PrerequisiteMetadata(BasePrerequisiteExpression expression, IEnumerable<RequiredPrerequisite> prerequisites) {
            Guard.ArgumentIsNotNull(expression, "expression");
            Guard.ArgumentIsNotNull(prerequisites, "prerequisites");

            _expression = expression;
            // ToArray takes a copy, so later changes to the caller's sequence do not reach this
            // instance, and a lazy sequence is enumerated only once.
            _prerequisites = prerequisites.ToArray();
        }

        /// <summary>
        ///     Constructs an instance of <see cref="PrerequisiteMetadata" />.
        /// </summary>
        /// <param name="prerequisites">Zero or more prerequisites which belong to <see cref="Prerequisites" /> collection.</param>
        public PrerequisiteMetadata(params RequiredPrerequisite[] prerequisites) {
            Guard.ArgumentIsNotNull(prerequisites, "prerequisites");

            _expression = TruePrerequisite.Value;
            // The params array is copied, so a caller that later writes into its own array cannot
            // change this instance.
            _prerequisites = prerequisites.ToArray();
        }

        /// <summary>
        ///     The logical expression tree. If <see cref="Expression" /> returns false the item is not
        /// published.
        /// </summary>
        public BasePrerequisiteExpression Expression {
            get {
                return _expression;
            }
        }

        /// <summary>
        ///     The collection of prerequisites belong to <see cref="PrerequisiteMetadata" />.
        /// </summary>
        public IEnumerable<RequiredPrerequisite> Prerequisites {
            get {
                return _prerequisites;
            }
        }

        /// <summary>
        ///     Returns <c>True</c> if <see cref="PrerequisiteMetadata" /> instance is empty.
        /// </summary>
        public bool IsEmpty {
            get {
                // Both conditions are needed. The expression is compared by reference, so another
                // expression that also evaluates to true does not count as empty.
                return _prerequisites.Length == 0 && ReferenceEquals(_expression, TruePrerequisite.Value);
            }
        }

        /// <summary>
        ///     Accepts the specified visitor for this <see cref="PrerequisiteMetadata" />.
        /// </summary>
        /// <param name="visitor">The visitor that is an instance of <see cref="IMetadataVisitor" /> interface.</param>
        public override void Accept(IMetadataVisitor visitor) {
            Guard.ArgumentIsNotNull(visitor, "visitor");

            // When the visitor returns false, neither the children nor VisitLeave are visited.
            if (!visitor.VisitEnter(this)) {
                return;
            }

            // The expression is visited first, then each required prerequisite's underlying
            // BasePrerequisite. The options of each entry are never passed to the visitor.
            _expression.Accept(visitor);
            foreach (var prerequisite in _prerequisites) {
                prerequisite.Prerequisite.Accept(visitor);
            }

            visitor.VisitLeave(this);
        }

        /// <summary>
        ///     Determines whether the specified <see cref="PrerequisiteMetadata" /> instance is equal to the current
        /// instance.
        /// </summary>
        /// <param name="other">The instance of <see cref="PrerequisiteMetadata" /> class to compare.</param>
        /// <returns>
        ///     This method returns <c>true</c> if the specified instance of <see cref="PrerequisiteMetadata" /> equals to
        /// the current instance; otherwise <c>false</c>.
        /// </returns>
        public bool Equals(PrerequisiteMetadata other) {
            // The expression must be the same reference, and the prerequisites must match element
            // by element in the same order. For example, [A, B] and [B, A] are not equal.
            return (other != null)
                   && ReferenceEquals(_expression, other._expression)
                   && _prerequisites.SequenceEqual(other._prerequisites);
        }

        /// <summary>
        ///     Determines whether the specified System.Object is equal to the current instance.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current instance.</param>
        /// <returns>
        ///     This method returns <c>true</c> if the specified System.Object is equal to the
        /// current instance; otherwise <c>false</c>.
        /// </returns>
        public override bool Equals(object obj) {
            return Equals(obj as PrerequisiteMetadata);
        }

        /// <summary>
        ///     Returns a hash code for this <see cref="PrerequisiteMetadata" /> instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode() {
            return HashCodeHelper.GetHashCode(_expression, _prerequisites);
        }

        /// <summary>
        ///     Returns a string that represents the current object.
        /// </summary>
        /// <returns>A <see cref="System.String" /> containing a string representation of the current instance.</returns>
        public override string ToString() {
            // Only the expression is printed, so instances that differ only in their prerequisites
            // print the same text.
            return _expression.ToString();
        }
    }
}
