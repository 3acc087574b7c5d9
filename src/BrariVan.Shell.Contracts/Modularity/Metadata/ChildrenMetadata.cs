/*
 * Holds an ordered array of child component metadata, copied at construction so that later changes
 * to the caller's sequence do not affect it. Generic visitors are passed straight into every
 * child. UI visitors first get VisitEnter on this node, and they see the children and VisitLeave
 * only if that call returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using BrariVan.Common;

using GarlaTro.Contracts.Metadata;

namespace BrariVan.Shell.Contracts.Modularity.Metadata {
    [DataContract( Name = "children", Namespace = "autobahn" )]
    [Serializable]
    public sealed class ChildrenMetadata : BaseComponentItemMetadata {
        /// <summary>
        /// Shared instance with zero children. Items yields nothing, and AcceptCore only calls
        /// VisitEnter and then, if it returns true, VisitLeave.
        /// </summary>
        public static readonly ChildrenMetadata Empty = new ChildrenMetadata( Enumerable.Empty< ComponentMetadata >() );

        #region Fields
        [DataMember( Name = "items", IsRequired = true, Order = 0 )]
        private readonly ComponentMetadata[] _items;
        #endregion


        #region Constructors
        public ChildrenMetadata( IEnumerable< ComponentMetadata > children ) {
            Guard.ArgumentIsNotNull( children, "children" );

            this._items = children.ToArray();
        }


        /// <summary>
        /// The params array is copied too, so a caller that passes its own array can keep changing
        /// it without affecting this instance.
        /// </summary>
        public ChildrenMetadata( params ComponentMetadata[] children ) {
            Guard.ArgumentIsNotNull( children, "children" );

            this._items = children.ToArray();
        }
        #endregion

        #region Public Properties
        public IEnumerable< ComponentMetadata > Items {
            get {
                return this._items;
            }
        }
        #endregion


        #region Public Methods
        public override void Accept( IMetadataVisitor visitor ) {
            Guard.ArgumentIsNotNull( visitor, "visitor" );

            foreach (ComponentMetadata item in this._items) {
                item.Accept( visitor );
            }
        }


        protected override void AcceptCore( IUiMetadataVisitor visitor ) {
            if ( visitor.VisitEnter( this ) ) {
                foreach (ComponentMetadata item in this._items) {
                    item.Accept( visitor );
                }

                visitor.VisitLeave( this );
            }
        }
        #endregion
    }
}
