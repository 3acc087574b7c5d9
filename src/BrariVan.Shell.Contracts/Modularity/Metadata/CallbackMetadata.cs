/*
 * Component item that carries a prerequisite for an IUiComponentHandler and routes UI visitors to
 * the CallbackMetadata overload of Visit. Its data contract name and namespace are fixed for
 * serialization.
 */
using System;
using System.Runtime.Serialization;

using GarlaTro.Contracts.Prerequisites;

using BrariVan.Common;

namespace BrariVan.Shell.Contracts.Modularity.Metadata {
    [DataContract( Name = "CallbackMetadata", Namespace = "autobahn" )]
    [Serializable]
    public sealed class CallbackMetadata : BaseComponentPrerequisiteMetadata<IUiComponentHandler> {
        #region Constructors
        public CallbackMetadata( Prerequisite< IUiComponentHandler > prerequisite )
            : base( prerequisite ) {
        }
        #endregion


        #region Methods
        protected override void AcceptCore( IUiMetadataVisitor visitor ) {
            visitor.Visit( this );
        }
        #endregion
    }
}
