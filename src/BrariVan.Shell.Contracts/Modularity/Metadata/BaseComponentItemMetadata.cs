/*
 * Base for entries in a component's item list. The internal constructor keeps subclasses inside
 * this assembly.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Shell.Contracts.Modularity.Metadata {
    [DataContract]
    [Serializable]
    public abstract class BaseComponentItemMetadata : BaseUiMetadata {
        internal BaseComponentItemMetadata() {
        }
    }
}
