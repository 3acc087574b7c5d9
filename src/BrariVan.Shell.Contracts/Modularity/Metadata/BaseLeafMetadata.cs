/*
 * Intermediate item-metadata base. Its internal constructor restricts subclasses to this assembly.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Shell.Contracts.Modularity.Metadata {
    [DataContract]
    [Serializable]
    public abstract class BaseLeafMetadata : BaseComponentItemMetadata {
        internal BaseLeafMetadata() {
        }
    }
}
