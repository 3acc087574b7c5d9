using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using BrariVan.Common;
using GarlaTro.Contracts.Metadata;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Well known component state keys.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class WellKnownComponentStates
    {
        /// <summary>
        /// Key a component state uses to describe how the component looks while disabled.
        /// </summary>
        public static readonly UiKey Disabled = UiKey.Create("Disabled");
    }

    /// <summary>
    /// Represents metadata about a component state.
    /// </summary>
    [Serializable]
    [DataContract(Name = "componentState", Namespace = "autobahn")]
    public sealed class ComponentStateMetadata :
        BaseComponentItemMetadata
    {
        [DataMember(Name = "stateKey", IsRequired = true, Order = 0)]
        private readonly UiKey _stateKey;

        [DataMember(Name = "items", IsRequired = true, Order = 1)]
        private readonly BaseLeafMetadata[] _items;

        /// <summary>
        /// Returns a new <see cref="ComponentStateMetadata"/> type.
        /// </summary>
        /// <param name="stateKey">The state key.</param>
        /// <param name="items">The state metadata.</param>
        public ComponentStateMetadata(UiKey stateKey, params BaseLeafMetadata[] items)
        {
            // The state key is not checked, only the item array.
            Guard.ArgumentIsNotNull(items, nameof(items));

            _stateKey   = stateKey;
            // Copies the array so later changes to the caller's params array do not alter this
            // state.
            _items      = items.ToArray();
        }

        /// <summary>
        /// Gets the state key.
        /// </summary>
        public UiKey StateKey => _stateKey;

        /// <summary>
        /// Gets a collection of state metadata.
        /// </summary>
        public IEnumerable<BaseLeafMetadata> Items => _items;

        /// <inherit />
        public override void Accept(IMetadataVisitor visitor)
        {
            Guard
            .ArgumentIsNotNull(visitor, nameof(visitor));

            // Forwards the plain visitor straight to the items; no enter or leave call is made for
            // the state itself.
            foreach (var item in _items)
            {
                item.Accept(visitor);
            }
        }

        protected override void AcceptCore(IUiMetadataVisitor visitor)
        {
            // When VisitEnter returns false, the items are skipped and VisitLeave is not called
            // either.
            if (visitor.VisitEnter(this))
            {
                foreach (var item in _items)
                {
                    item.Accept(visitor);
                }

                // Called only after every item was visited, so enter and leave always pair up.
                visitor.VisitLeave(this);
            }
        }
    }
}
