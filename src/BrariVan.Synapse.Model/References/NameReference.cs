/*
 * Pairs a name with an integer version. Two references are equal only when both parts match, and
 * the hash and the text form use both.
 */
using BrariVan.Synapse.Helpers;

namespace BrariVan.Synapse.Model.References
{
    public sealed class NameReference : INameReference
    {
        public NameReference(string name, int version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; private set; }

        public int Version { get; private set; }

        public bool Equals(INameReference reference)
        {
            // The name is compared with ordinal string ==, so "Order" version 1 and "Order"
            // version 2 differ.
            return reference != null && reference.Name == Name && reference.Version == Version;
        }

        public override bool Equals(object obj)
        {
            var other = obj as INameReference;
            return (other != null && Equals(other));
        }

        public override int GetHashCode()
        {
            // Name must be non-null, or this throws.
            return HashCodeHelper.Combine(Name.GetHashCode(), Version);
        }

        public override string ToString()
        {
            // For example, ("Create", 2) gives "Create.2".
            return string.Format("{0}.{1}", Name, Version);
        }
    }
}
