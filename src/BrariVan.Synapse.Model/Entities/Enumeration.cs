/*
 * Immutable enumeration entity holding entries and attributes. Its value equality ignores the
 * order of both and builds on BaseStrongEntity's comparison, and Accept dispatches to the
 * visitor's enumeration overload.
 */
namespace BrariVan.Synapse.Model.Entities {
    using System.Collections.Generic;
    using BrariVan.Synapse.Helpers;
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.References;
    using BrariVan.Synapse.Model.Visitors;

    public sealed class Enumeration : BaseStrongEntity, IEnumeration {
        public Enumeration(
            INameReference name,
            string description,
            IEnumerable<IEnumerationEntry> entries,
            IEnumerable<IEnumerationAttribute> attributes)
            : base(name, description) {
            // Both sequences are stored as given and enumerated again on every Equals and
            // GetHashCode call.
            Entries = entries;
            Attributes = attributes;
        }

        public IEnumerable<IEnumerationEntry> Entries { get; private set; }

        public IEnumerable<IEnumerationAttribute> Attributes { get; private set; }

        public override bool Equals(object obj) {
            // An object that is not an IEnumeration becomes null and compares unequal.
            return Equals(obj as IEnumeration);
        }

        public bool Equals(IEnumeration other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }

            // Entries should be equal regardless of their sequence order.
            bool result = base.Equals(other) &&
                          Entries.SequenceContentEquals(other.Entries) &&
                          Attributes.SequenceContentEquals(other.Attributes);
            // Attributes are also compared without regard to order. base.Equals runs first, so a
            // mismatch there skips both sequence comparisons.
            return result;
        }

        public override int GetHashCode() {
            // Entries should have the same hashcode regardless of their sequence order.
            return base.GetHashCode()
                .Combine(Entries.GetHashCodeRegardlessOrder())
                .Combine(Attributes.GetHashCodeRegardlessOrder());
        }

        /// <summary>
        /// Passing this with static type Enumeration selects the visitor's enumeration overload at
        /// compile time.
        /// </summary>
        public override void Accept(IEntityVisitor visitor) {
            visitor.Visit(this);
        }
    }
}
