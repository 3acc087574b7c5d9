/*
 * Visitor base that stops traversal below children lists, component states and component parts by
 * returning false from their VisitEnter overrides, while components themselves are still entered
 * through the inherited default.
 */
using System;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Metadata;

namespace BrariVan.Shell.Contracts.Modularity {
    public abstract class BaseShallowMetadataVisitor : BaseUiMetadataVisitor {
        public override Boolean VisitEnter( ChildrenMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
            // A false result makes ChildrenMetadata.AcceptCore skip both its items and the
            // matching VisitLeave call.
            return false;
        }


        public override Boolean VisitEnter( ComponentStateMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
            return false;
        }


        public override Boolean VisitEnter( ComponentPartMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
            return false;
        }
    }
}
