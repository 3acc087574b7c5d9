/*
 * Immutable triple of name, integer value and description that forms one enumeration entry,
 * compared and hashed by all three.
 */
namespace BrariVan.Synapse.Model.Entities {
    using BrariVan.Synapse.Helpers;

    public sealed class EnumerationEntry : IEnumerationEntry {
        public EnumerationEntry(string name, int value, string description) {
            Name = name;
            Value = value;
            Description = description;
        }

        public string Name { get; private set; }

        public int Value { get; private set; }

        public string Description { get; private set; }

        public override bool Equals(object obj) {
            return Equals(obj as IEnumerationEntry);
        }

        public bool Equals(IEnumerationEntry other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }

            return Name == other.Name && Value == other.Value && Description == other.Description;
        }

        public override int GetHashCode() {
            // Name and Description must be non-null for hashing, although Equals compares null
            // strings without error.
            return Name.GetHashCode().Combine(Value).Combine(Description.GetHashCode());
        }
    }
}
