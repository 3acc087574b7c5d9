using System;
using System.Runtime.Serialization;
using System.Windows.Input;

using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;

using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Metadata {
    /// <summary>
    /// Command item: a prerequisite for an IFactory&lt;IController, Object, ICommand&gt;. The class
    /// is open for subclassing.
    /// </summary>
    [DataContract( Name = "CommandMetadata", Namespace = "autobahn" )]
    [Serializable]
    public class CommandMetadata : BaseComponentPrerequisiteMetadata< IFactory< IController, Object, ICommand > > {
        public CommandMetadata( Prerequisite< IFactory< IController, Object, ICommand > > prerequisite )
            : base( prerequisite ) {
        }

        /// <summary>
        /// Sealed so every subclass still reaches UI visitors as a plain CommandMetadata.
        /// </summary>
        protected sealed override void AcceptCore( IUiMetadataVisitor visitor ) {
            visitor.Visit( this );
        }
    }
}
