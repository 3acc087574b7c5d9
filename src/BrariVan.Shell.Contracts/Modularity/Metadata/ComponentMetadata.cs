/*
 * Immutable description of a UI component, made of an ordered array of item metadata, a region
 * key, a component key, a factory key, and the metadata context held by BaseUiMetadata. Every
 * Clone, CloneWith and CaptureMetadataContext method returns either this same instance or a new
 * one. These methods reuse the existing item array where the items are unchanged and build a new
 * array when children are appended. Visiting mirrors ChildrenMetadata: generic visitors go
 * straight to each item, while UI visitors get VisitEnter, then the items, then VisitLeave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using BrariVan.Common;

using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Metadata;

namespace BrariVan.Shell.Contracts.Modularity.Metadata {
    [DataContract( Name = "component", Namespace = "autobahn" )]
    [Serializable]
    public sealed class ComponentMetadata : BaseUiMetadata {
        /// <summary>
        /// Has no items, and all three keys are UiKey.Empty, whose IsEmpty is true.
        /// </summary>
        public static readonly ComponentMetadata Empty =
            new ComponentMetadata( Enumerable.Empty< BaseComponentItemMetadata >(), UiKey.Empty, UiKey.Empty,
                UiKey.Empty );

        #region Fields
        [DataMember( Name = "items", IsRequired = true, Order = 0 )]
        private readonly BaseComponentItemMetadata[] _items;

        [DataMember( Name = "regionKey", IsRequired = true, Order = 1 )]
        private readonly UiKey _regionKey;

        [DataMember( Name = "componentKey", IsRequired = true, Order = 2 )]
        private readonly UiKey _componentKey;

        [DataMember( Name = "factoryKey", IsRequired = true, Order = 3 )]
        private readonly UiKey _factoryKey;
        #endregion


        #region Constructors
        /// <summary>
        /// Copies the items. The three keys stay at their default, which equals UiKey.Empty, and no
        /// context is passed to the base.
        /// </summary>
        public ComponentMetadata( params BaseComponentItemMetadata[] items ) {
            Guard.ArgumentIsNotNull( items, "items" );

            this._items = items.ToArray();
        }


        public ComponentMetadata( IEnumerable< BaseComponentItemMetadata > items, UiKey regionKey,
            UiKey componentKey, UiKey factoryKey ) {
            Guard.ArgumentIsNotNull( items, "items" );

            _regionKey = regionKey;
            _componentKey = componentKey;
            _factoryKey = factoryKey;
            this._items = items.ToArray();
        }


        public ComponentMetadata( IEnumerable< BaseComponentItemMetadata > items, UiKey regionKey,
            UiKey componentKey, UiKey factoryKey,
            CompositeMetadataContext context )
            : base( context ) {
            Guard.ArgumentIsNotNull( items, "items" );

            _regionKey = regionKey;
            _componentKey = componentKey;
            _factoryKey = factoryKey;
            this._items = items.ToArray();
        }


        /// <summary>
        /// Takes the array without copying. The clone methods pass this instance's own array, so
        /// the clone and its source share one array.
        /// </summary>
        private ComponentMetadata( UiKey regionKey, UiKey componentKey, UiKey factoryKey,
            CompositeMetadataContext context,
            BaseComponentItemMetadata[] items )
            : base( context ) {
            _regionKey = regionKey;
            _componentKey = componentKey;
            _factoryKey = factoryKey;
            this._items = items;
        }
        #endregion

        #region Public Properties
        public IEnumerable< BaseComponentItemMetadata > Items {
            get {
                return this._items;
            }
        }


        public UiKey RegionKey {
            get {
                return _regionKey;
            }
        }


        public UiKey ComponentKey {
            get {
                return _componentKey;
            }
        }


        public UiKey FactoryKey {
            get {
                return _factoryKey;
            }
        }
        #endregion


        public ComponentMetadata CloneWithRegion( UiKey regionKey ) {
            // Returns the same instance when the region would not change. UiKey equality compares
            // the underlying strings, so two empty keys count as equal.
            if ( regionKey == this.RegionKey ) {
                return this;
            }

            return new ComponentMetadata( regionKey, _componentKey, _factoryKey, this.Context, this._items );
        }


        public ComponentMetadata CloneWithChild( BaseComponentItemMetadata childMetadata ) {
            Guard.ArgumentIsNotNull( childMetadata, "childMetadata" );

            // Copies the items and then appends the child. For example, 2 existing items plus one
            // child give a 3-slot array with the child at index 2, while the source instance keeps
            // its own array.
            BaseComponentItemMetadata[] newItems = new BaseComponentItemMetadata[ this._items.Length + 1 ];
            this._items.CopyTo( newItems, 0 );
            newItems[ newItems.Length - 1 ] = childMetadata;

            return new ComponentMetadata( newItems, _regionKey, _componentKey, _factoryKey, this.Context );
        }


        public ComponentMetadata CloneWithChild( params BaseComponentItemMetadata[] children ) {
            Guard.ArgumentIsNotNull( children, "children" );

            BaseComponentItemMetadata[] newItems = new BaseComponentItemMetadata[ this._items.Length + children.Length ];
            this._items.CopyTo( newItems, 0 );

            // The children go after the existing items in their given order. With zero children
            // the result holds the same items in a fresh array.
            Array.Copy( children, 0, newItems, this._items.Length, children.Length );

            return new ComponentMetadata( newItems, _regionKey, _componentKey, _factoryKey, this.Context );
        }


        public ComponentMetadata Clone( UiKey componentKey ) {
            // Keeps the region, factory key and context. Only the component key changes, and a new
            // instance is built even if the key is unchanged.
            return new ComponentMetadata( _regionKey, componentKey, _factoryKey, this.Context, this._items );
        }


        public ComponentMetadata CaptureMetadataContext() {
            return this.CaptureMetadataContext( MetadataContextScope.Current );
        }


        public ComponentMetadata CaptureMetadataContext( CompositeMetadataContext context ) {
            // An empty context adds nothing, so this instance is returned as it is.
            if ( context.IsEmpty ) {
                return this;
            }

            // The new context comes from calling Append on the supplied context, with this
            // instance's context as the argument.
            return new ComponentMetadata( _regionKey, _componentKey, _factoryKey,
                context.Append( this.Context ), this._items );
        }


        /// <summary>
        /// The arguments are in the order componentKey then regionKey, the reverse of the
        /// four-argument Clone.
        /// </summary>
        public ComponentMetadata Clone( UiKey componentKey, UiKey regionKey ) {
            return new ComponentMetadata( regionKey, componentKey, _factoryKey, this.Context, this._items );
        }


        public ComponentMetadata Clone( UiKey regionKey, UiKey componentKey, UiKey factoryKey,
            CompositeMetadataContext context ) {
            return new ComponentMetadata( regionKey, componentKey, factoryKey, context, this._items );
        }


        public override void Accept( IMetadataVisitor visitor ) {
            Guard.ArgumentIsNotNull( visitor, "visitor" );

            foreach (BaseComponentItemMetadata item in this._items) {
                item.Accept( visitor );
            }
        }


        /// <summary>
        /// BaseShallowMetadataVisitor returns false for children, state and part metadata, so under
        /// it those nested entries never reach their items.
        /// </summary>
        protected override void AcceptCore( IUiMetadataVisitor visitor ) {
            if ( visitor.VisitEnter( this ) ) {
                foreach (BaseComponentItemMetadata item in this._items) {
                    item.Accept( visitor );
                }

                visitor.VisitLeave( this );
            }
        }
    }
}
