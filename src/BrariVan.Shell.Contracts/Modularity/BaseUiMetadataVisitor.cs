/*
 * Default implementation of IUiMetadataVisitor in which every method only checks that its argument
 * is not null. The VisitEnter overloads return true, so composite nodes such as ComponentMetadata,
 * ChildrenMetadata and ComponentPartMetadata go on to visit their items in order and then call the
 * matching VisitLeave. The Visit overloads receive leaf metadata and do nothing. Subclasses
 * override just the nodes they care about, and they can return false from a VisitEnter to prune
 * that subtree.
 */
using System;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Metadata;

using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.Metadata;

namespace BrariVan.Shell.Contracts.Modularity {
    /// <summary>
    /// Each metadata class dispatches from its AcceptCore with visitor.Visit(this) or
    /// visitor.VisitEnter(this). Overload resolution therefore picks the method from the node's own
    /// static type, not from its base class.
    /// </summary>
    public abstract class BaseUiMetadataVisitor : IUiMetadataVisitor {
        public virtual Boolean VisitEnter( ComponentMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
            // True tells ComponentMetadata.AcceptCore to visit each item and then call VisitLeave
            // on the component. False skips both.
            return true;
        }


        public virtual Boolean VisitEnter( ComponentPartMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
            return true;
        }


        public virtual Boolean VisitEnter( ChildrenMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
            return true;
        }


        public virtual Boolean VisitEnter( ComponentStateMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
            return true;
        }


        /// <summary>
        /// For children, component and part metadata as shown, this runs only when VisitEnter for
        /// the same node returned true, and only after all of that node's items have been visited.
        /// </summary>
        public virtual void VisitLeave( ChildrenMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void VisitLeave( ComponentMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void VisitLeave( ComponentStateMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void VisitLeave( ComponentPartMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        /// <summary>
        /// CommandMetadata seals its AcceptCore, so instances of CommandMetadata subclasses also
        /// arrive at this overload.
        /// </summary>
        public virtual void Visit( CommandMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        /// <summary>
        /// Generic over the serializer type so that ComponentSerializerMetadata&lt;TContent,
        /// TState&gt; reaches this overload with its type arguments inferred. That class fixes the
        /// serializer to IComponentStateSerializer&lt;TContent, TState&gt;.
        /// </summary>
        public virtual void Visit< TSerialzier, TContent, TState >( ComponentSerializerMetadata< TSerialzier, TContent, TState > metadata ) where TSerialzier : IComponentStateSerializer< TContent, TState > {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( ContentMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( ControllerMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( ParameterTypeMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( ParameterValueMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( OrderMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( TitleMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( HotkeyMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( ToolTipMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( IconMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( SelectionMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( NotificationMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( SizeMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        /// <summary>
        /// One override covers every closed ComponentStyleMetadata&lt;T&gt;. An override that needs
        /// the concrete T must work generically or test T itself.
        /// </summary>
        public virtual void Visit<T>( ComponentStyleMetadata< T > metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( ViewComponentMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }


        public virtual void Visit( ExplicitShowRequestComponentMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }
        public virtual void Visit( PermissionComponentMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }
        public virtual void Visit( CallbackMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }
        public virtual void Visit( ContentViewMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }
        public virtual void Visit( ViewRegionFactoryKeyMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }
        /// <summary>
        /// As with the style overload, a single generic method receives every
        /// StateHandlerComponentMetadata&lt;T&gt; regardless of T.
        /// </summary>
        public virtual void Visit<T>(StateHandlerComponentMetadata<T> metadata)
        {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }

        public virtual void Visit( ContentComponentPartDecoratorMetadata metadata ) {
            Guard.ArgumentIsNotNull( metadata, "metadata" );
        }
    }
}
