/*
 * Leaf metadata that ties a component to a state key, with equality on that key alone. Two
 * instances with equal keys are equal and hash alike, so they collapse in sets or dictionaries.
 * AcceptCore checks the visitor before dispatching.
 */
using System;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.UI.Contracts.Modularity.Metadata
{
    public sealed class StateHandlerComponentMetadata<T> : BaseLeafMetadata, IEquatable<StateHandlerComponentMetadata<T>>
    {
        private readonly StateKey<T> _stateKey;

        public StateHandlerComponentMetadata(StateKey<T> stateKey)
        {
            _stateKey = stateKey;
        }

        public StateKey<T> StateKey
        {
            get { return _stateKey; }
        }

        public bool Equals(StateHandlerComponentMetadata<T> other)
        {
            // No operator is overloaded, so other != null is a reference check and a null argument
            // yields false.
            return other != null && other._stateKey.Equals(_stateKey);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StateHandlerComponentMetadata<T>);
        }

        public override int GetHashCode()
        {
            return _stateKey.GetHashCode();
        }

        protected override void AcceptCore(IUiMetadataVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, nameof(visitor));

            visitor.Visit(this);
        }
    }
}
