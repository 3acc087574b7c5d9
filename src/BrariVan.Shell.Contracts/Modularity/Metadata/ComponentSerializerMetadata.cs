/*
 * Shorthand for the three-argument ComponentSerializerMetadata, with the serializer type fixed to
 * IComponentStateSerializer<TContent, TState>. It passes the state key and the serializer
 * prerequisite to that base unchanged.
 */
using System;
using System.Runtime.Serialization;

using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Modularity.Metadata {
    [DataContract( Name = "ComponentSerializerMetadata", Namespace = "autobahn" )]
    [Serializable]
    public sealed class ComponentSerializerMetadata< TContent, TState > :
        ComponentSerializerMetadata< IComponentStateSerializer< TContent, TState >, TContent, TState > {
        #region Constructors
        public ComponentSerializerMetadata( StateKey<TState> stateKey, Prerequisite<IComponentStateSerializer<TContent, TState>> prerequisite )
            : base( stateKey, prerequisite ) {
        }
        #endregion
    }
}
