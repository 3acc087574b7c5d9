/*
 * Immutable wrapper around a sequence of namespaces, with value equality over that sequence's
 * contents through the same SequenceContentEquals and GetHashCodeRegardlessOrder helpers that
 * Enumeration and Message use for order-independent comparison.
 */
namespace BrariVan.Synapse.Model.Aggregation {
    using System.Collections.Generic;
    using BrariVan.Synapse.Helpers;

    public sealed class MetadataRepository : IMetadataRepository {
        public MetadataRepository(IEnumerable<INamespace> namespaces) {
            // The sequence is stored as given; if it is a deferred query, it is re-run each time
            // it is enumerated.
            Namespaces = namespaces;
        }

        public IEnumerable<INamespace> Namespaces { get; private set; }

        public override bool Equals(object obj) {
            return Equals(obj as IMetadataRepository);
        }

        public bool Equals(IMetadataRepository other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }

            return Namespaces.SequenceContentEquals(other.Namespaces);
        }

        public override int GetHashCode() {
            return Namespaces.GetHashCodeRegardlessOrder();
        }
    }
}
