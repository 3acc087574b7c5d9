/*
 * Leaf metadata that wraps one non-null Prerequisite<T> and exposes it read-only. Serialization
 * stores the prerequisite under the required member name "prerequisite". Generic visitors are
 * forwarded to the prerequisite itself.
 */
using System;
using System.Runtime.Serialization;

using BrariVan.Common;

using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Metadata {
    [DataContract]
    [Serializable]
    public abstract class BaseComponentPrerequisiteMetadata< T > : BaseLeafMetadata {
        #region Fields
        [DataMember( IsRequired = true, Name = "prerequisite" )]
        private readonly Prerequisite< T > _prerequisite;
        #endregion


        internal BaseComponentPrerequisiteMetadata( Prerequisite< T > prerequisite ) {
            Guard.ArgumentIsNotNull( prerequisite, "prerequisite" );

            this._prerequisite = prerequisite;
        }

        #region Public Properties
        public Prerequisite< T > Prerequisite {
            get {
                return this._prerequisite;
            }
        }
        #endregion


        public override void Accept( IMetadataVisitor visitor ) {
            Guard.ArgumentIsNotNull( visitor, "visitor" );

            // A generic visitor sees the wrapped prerequisite rather than this wrapper. UI
            // visitors go through AcceptCore instead.
            this._prerequisite.Accept( visitor );
        }
    }
}
