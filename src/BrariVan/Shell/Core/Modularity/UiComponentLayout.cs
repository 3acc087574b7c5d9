/*
 * Holds the saved layout record of one UI component: its key, region, factory key, container
 * state, optional payload state and correlation id. Instances are immutable and serialize through
 * both DataContract and Newtonsoft.Json, which uses the six-argument constructor. The Create
 * methods return changed copies, either moved to a new key, region and correlation id or given new
 * payload state.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;
using GarlaTro.UI.Contracts.StateSerialization;

namespace BrariVan.Shell.Core.Modularity
{
    [Serializable]
    [DataContract(Namespace = "autobahn", Name = "UiComponentLayout")]
    [ImmutableObject(true)]
    public sealed class UiComponentLayout
    {
        /// <summary>
        /// Chains to the full constructor with UiKey.Empty as the correlation id.
        /// </summary>
        public UiComponentLayout(UiKey key, UiKey region, UiKey factory, StateData stateData, StateData payloadState) : this(key, region, factory, stateData, payloadState, UiKey.Empty)
        {
            Guard.ArgumentIsNotNull(stateData, "stateData");
            _key = key;
            _region = region;
            _factory = factory;
            _stateData = stateData;
            _payloadState = payloadState;
        }

        [JsonConstructor]
        public UiComponentLayout(UiKey key, UiKey region, UiKey factory, StateData stateData, StateData payloadState, UiKey correlationId)
        {
            // Only stateData is checked; payloadState may be null, and its DataMember is not
            // required.
            Guard.ArgumentIsNotNull(stateData, "stateData");
            _key = key;
            _region = region;
            _factory = factory;
            _stateData = stateData;
            _payloadState = payloadState;
            _correlationId = correlationId;
        }

        public UiKey ComponentKey => _key;
        public UiKey RegionKey => _region;

        public UiKey FactoryKey => _factory;

        public StateData ComponentContainerState => _stateData;

        public StateData PayloadState => _payloadState;

        public UiKey CorrelationId => _correlationId;

        /// <summary>
        /// Keeps the factory, container state and payload state, so the same component content can
        /// take a new key, region and correlation id.
        /// </summary>
        public UiComponentLayout Create(UiKey key, UiKey region, UiKey correlationId)
        {
            return new UiComponentLayout(key, region, FactoryKey, ComponentContainerState, PayloadState, correlationId);
        }

        /// <summary>
        /// Keeps every other value and replaces only the payload state; passing null clears it.
        /// </summary>
        public UiComponentLayout Create(StateData payloadState)
        {
            return new UiComponentLayout(ComponentKey, RegionKey, FactoryKey, ComponentContainerState, payloadState, CorrelationId);
        }

        [DataMember(Name = "key", IsRequired = true, Order = 0)]
        private readonly UiKey _key;

        [DataMember(Name = "region", IsRequired = true, Order = 1)]
        private readonly UiKey _region;

        [DataMember(Name = "factory", IsRequired = true, Order = 2)]
        private readonly UiKey _factory;

        [DataMember(Name = "stateData", IsRequired = true, Order = 4)]
        private readonly StateData _stateData;

        /// <summary>
        /// Optional in the contract, so data saved without payload state or correlation id still
        /// deserializes.
        /// </summary>
        [DataMember(Name = "payloadState", IsRequired = false, Order = 5)]
        private readonly StateData _payloadState;

        [DataMember(Name = "correlationId", IsRequired = false, Order = 6)]
        private readonly UiKey _correlationId;
    }
}
