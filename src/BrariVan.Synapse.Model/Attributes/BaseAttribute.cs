/*
 * Base for attribute types that stores the name and description and routes visitor dispatch
 * through OnAccept, so each subclass calls the Visit overload for its own interface. Equality
 * requires an equal name, an equal description and a passing subclass-specific EqualsTo check.
 */
namespace BrariVan.Synapse.Model.Attributes {
    using BrariVan.Synapse.Helpers;
    using BrariVan.Synapse.Model.Visitors;

    public abstract class BaseAttribute : IAttribute {
        protected BaseAttribute(string name, string description) {
            Name = name;
            Description = description;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public void Accept(IAttributeVisitor visitor) {
            OnAccept(visitor);
        }

        protected abstract void OnAccept(IAttributeVisitor visitor);

        public override bool Equals(object obj) {
            return Equals(obj as IAttribute);
        }

        public bool Equals(IAttribute other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }

            // EqualsTo runs last, only after names and descriptions match, so subclasses may
            // assume the other attribute shares them.
            return Name == other.Name && Description == other.Description && EqualsTo(other);
        }

        protected abstract bool EqualsTo(IAttribute other);

        public override int GetHashCode() {
            // Name and Description must be non-null. Subclasses fold the values their EqualsTo
            // compares into this hash, so equal attributes hash alike.
            return Name.GetHashCode().Combine(Description.GetHashCode());
        }
    }
}
