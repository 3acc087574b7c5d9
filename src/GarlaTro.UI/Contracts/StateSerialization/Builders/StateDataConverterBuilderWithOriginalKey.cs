/*
 * First builder stage, holding only the original key. WithOriginalKey returns a new stage instead
 * of changing this one, and WithTargetKey fixes TTo and moves on to the stage with both keys.
 */
namespace GarlaTro.UI.Contracts.StateSerialization.Builders
{
    public class StateDataConverterBuilderWithOriginalKey<TFrom>
    {
        private readonly StateKey<TFrom> _originalKey;

        public StateDataConverterBuilderWithOriginalKey(StateKey<TFrom> originalKey)
        {
            _originalKey = originalKey;
        }

        public StateDataConverterBuilderWithOriginalKey<TFrom> WithOriginalKey(StateKey<TFrom> originalKey)
        {
            return new StateDataConverterBuilderWithOriginalKey<TFrom>(originalKey);
        }

        public StateDataConverterBuilderWithKeys<TFrom, TTo> WithTargetKey<TTo>(StateKey<TTo> targetKey)
        {
            return new StateDataConverterBuilderWithKeys<TFrom, TTo>(_originalKey, targetKey);
        }
    }
}
