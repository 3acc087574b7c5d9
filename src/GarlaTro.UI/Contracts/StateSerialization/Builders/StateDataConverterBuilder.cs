/*
 * Starts a fluent converter description in which either key may be given first; each method wraps
 * its key in a stage builder typed by that key's data type.
 */
namespace GarlaTro.UI.Contracts.StateSerialization.Builders
{
    public sealed class StateDataConverterBuilder
    {
        #region Public Methods and Operators

        public StateDataConverterBuilderWithOriginalKey<TFrom> WithOriginalKey<TFrom>(StateKey<TFrom> originalKey)
        {
            return new StateDataConverterBuilderWithOriginalKey<TFrom>(originalKey);
        }

        public StateDataConverterBuilderWithTargetKey<TTo> WithTargetKey<TTo>(StateKey<TTo> targetKey)
        {
            return new StateDataConverterBuilderWithTargetKey<TTo>(targetKey);
        }

        #endregion
    }
}
