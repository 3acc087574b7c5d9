/*
 * Item metadata derived from BaseLeafMetadata that still holds its own array of item metadata,
 * identified by a part key and a region key. Unlike ComponentMetadata, it keeps the caller's array
 * without copying and carries no data contract attributes. Visiting works like ComponentMetadata:
 * generic visitors go to each item, while UI visitors get VisitEnter, then the items, then
 * VisitLeave. The items and VisitLeave are skipped when VisitEnter returns false.
 */
using System.Collections.Generic;

using BrariVan.Common;

using GarlaTro.Contracts.Metadata;

namespace BrariVan.Shell.Contracts.Modularity.Metadata {
    public sealed class ComponentPartMetadata : BaseLeafMetadata {
        #region Fields
        private readonly UiKey _partKey;
        private readonly UiKey _regionKey;
        private readonly BaseComponentItemMetadata[] _items;
        #endregion


        #region Constructors
        public ComponentPartMetadata( UiKey partKey, UiKey regionKey, BaseComponentItemMetadata[] items ) {
            Guard.ArgumentIsNotNull( items, "items" );
            // The array is stored as given, so later writes to the caller's array show up in Items
            // and in visits.
            _items = items;
            _partKey = partKey;
            _regionKey = regionKey;
        }
        #endregion

        #region Public Properties
        public UiKey PartKey {
            get {
                return this._partKey;
            }
        }


        public UiKey RegionKey {
            get {
                return this._regionKey;
            }
        }


        public IEnumerable< BaseComponentItemMetadata > Items {
            get {
                return this._items;
            }
        }
        #endregion


        #region Methods
        public override void Accept( IMetadataVisitor visitor ) {
            Guard.ArgumentIsNotNull( visitor, "visitor" );

            foreach (BaseComponentItemMetadata item in this.Items) {
                item.Accept( visitor );
            }
        }


        protected override void AcceptCore( Contracts.Modularity.Metadata.IUiMetadataVisitor visitor ) {
            Guard.ArgumentIsNotNull( visitor, "visitor" );

            if ( visitor.VisitEnter( this ) ) {
                foreach (BaseComponentItemMetadata item in this.Items) {
                    item.Accept( visitor );
                }

                visitor.VisitLeave( this );
            }
        }
        #endregion
    }
}
