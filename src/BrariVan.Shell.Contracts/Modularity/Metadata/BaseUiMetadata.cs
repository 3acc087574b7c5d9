/*
 * Root of the UI metadata hierarchy, layered over BaseMetadata, with two visitor entry points.
 * Accept(IUiMetadataVisitor) checks for null and hands off to AcceptCore, where each concrete type
 * calls its own Visit, VisitEnter or VisitLeave overloads. The override of
 * Accept(IMetadataVisitor) only checks for null, so subclasses that hold nested metadata or
 * prerequisites override it again. The KnownType list lets DataContract serialization resolve
 * these concrete types when a field is declared with a base type.
 */
using System;
using System.Runtime.Serialization;

using BrariVan.Common;

using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Metadata;

namespace BrariVan.Shell.Contracts.Modularity.Metadata {
    [DataContract]
    [KnownType( typeof( NotificationMetadata ) )]
    [KnownType( typeof( ChildrenMetadata ) )]
    [KnownType( typeof( ComponentMetadata ) )]
    [KnownType( typeof( ComponentStateMetadata ) )]
    [KnownType( typeof( OrderMetadata ) )]
    [KnownType( typeof( SelectionMetadata ) )]
    [KnownType( typeof( SizeMetadata ) )]
    [KnownType( typeof( TitleMetadata ) )]
    [KnownType( typeof( ViewComponentMetadata ) )]
    [KnownType( typeof( UiFactoryCommandMetadata ) )]
    [KnownType( typeof( CommandMetadata ) )]
    [KnownType( typeof( CallbackMetadata ) )]
    [KnownType( typeof( ContentMetadata ) )]
    [KnownType( typeof( ContentViewMetadata ) )]
    [KnownType( typeof( ControllerMetadata ) )]
    [KnownType( typeof( HotkeyMetadata ) )]
    [KnownType( typeof( ParameterTypeMetadata ) )]
    [KnownType( typeof( IconMetadata ) )]
    [KnownType( typeof( ParameterValueMetadata ) )]
    [KnownType( typeof( PermissionComponentMetadata ) )]
    [KnownType( typeof( ToolTipMetadata ) )]
    [Serializable]
    public abstract class BaseUiMetadata : BaseMetadata {
        internal BaseUiMetadata() {
        }


        /// <summary>
        /// Carries a metadata context down to BaseMetadata. ComponentMetadata uses this constructor
        /// for every instance built with an explicit context, including clones.
        /// </summary>
        internal BaseUiMetadata( CompositeMetadataContext context )
            : base( context ) {
        }


        public void Accept( IUiMetadataVisitor visitor ) {
            Guard.ArgumentIsNotNull( visitor, "visitor" );

            this.AcceptCore( visitor );
        }


        public override void Accept( IMetadataVisitor visitor ) {
            Guard.ArgumentIsNotNull( visitor, "visitor" );
        }

        protected abstract void AcceptCore( IUiMetadataVisitor visitor );
    }
}
