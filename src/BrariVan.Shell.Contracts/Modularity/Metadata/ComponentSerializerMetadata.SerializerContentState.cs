using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.StateSerialization;

namespace BrariVan.Shell.Contracts.Modularity.Metadata {

    /// <summary>
    /// Represents metadata about state serializer.
    /// </summary>
    /// <typeparam name="TSerialzier">The type of serializer.</typeparam>
    /// <typeparam name="TContent">The component type.</typeparam>
    /// <typeparam name="TState">The component state.</typeparam>
    [Serializable]
    [DataContract(Name = "ComponentSerializerMetadata", Namespace = "autobahn")]
    public class ComponentSerializerMetadata<TSerialzier, TContent, TState> : BaseLeafMetadata
        where TSerialzier: IComponentStateSerializer<TContent, TState>
    {
        /// <summary>
        /// The key and the prerequisite are data members, so a data contract round
        /// trip keeps both.
        /// </summary>
        [DataMember]
        private readonly StateKey<TState> _stateKey;
        [DataMember]
        private readonly Prerequisite<TSerialzier> _prerequisite;

        /// <summary>
        /// Returns a new <see cref="ComponentSerializerMetadata{TSerialzier, TContent, TState}"/> type.
        /// </summary>
        /// <param name="stateKey">The state key.</param>
        /// <param name="prerequisite">The serializer prerequisite.</param>
        public ComponentSerializerMetadata(StateKey<TState> stateKey, Prerequisite<TSerialzier> prerequisite)
        {
            _stateKey       = stateKey;
            _prerequisite   = prerequisite;
        }

        public StateKey<TState> StateKey => _stateKey;

        /// <summary>
        /// Gets the serializer prerequisite.
        /// </summary>
        public Prerequisite<TSerialzier> StateSerializerPrerequisite =>
            _prerequisite;

        /// <inherit />
        public override void Accept(IMetadataVisitor visitor)
        {
            Guard
            .ArgumentIsNotNull(visitor, nameof(visitor));

            // Only the serializer prerequisite is offered to a plain metadata visitor; the state
            // key is not walked.
            _prerequisite.Accept(visitor);
        }

        /// <summary>
        /// Passes all three type arguments so the UI visitor can handle the serializer without
        /// reflection.
        /// </summary>
        protected override void AcceptCore(IUiMetadataVisitor visitor) =>
                visitor.Visit<TSerialzier, TContent, TState>(this);
    }
}
