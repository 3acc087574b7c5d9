/*
 * Builder stage holding only the target key, the mirror of the original-key stage. WithTargetKey
 * returns a new stage, and WithOriginalKey fixes TFrom and moves on to the stage with both keys.
 */
namespace GarlaTro.UI.Contracts.StateSerialization.Builders
{
    public class StateDataConverterBuilderWithTargetKey<TTo>
    {
        private readonly StateKey<TTo> _targetKey;

        public StateDataConverterBuilderWithTargetKey(StateKey<TTo> targetKey)
        {
            _targetKey = targetKey;
        }

        public StateDataConverterBuilderWithKeys<TFrom, TTo> WithOriginalKey<TFrom>(StateKey<TFrom> originalKey)
        {
            return new StateDataConverterBuilderWithKeys<TFrom, TTo>(originalKey, _targetKey);
        }

        public StateDataConverterBuilderWithTargetKey<TTo> WithTargetKey(StateKey<TTo> targetKey)
        {
            return new StateDataConverterBuilderWithTargetKey<TTo>(targetKey);
        }
    }
}
