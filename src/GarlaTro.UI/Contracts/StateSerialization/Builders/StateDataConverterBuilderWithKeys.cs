/*
 * Builder stage that holds both state keys and turns them, with a converter prerequisite, into
 * StateDataConverterMetadata. The With methods change this instance and return it for chaining.
 * WithConverterPrerequisite creates the metadata from the keys held at that moment, so key changes
 * made afterwards are not in the result. Build only returns what was made and fails when no
 * converter prerequisite was set.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Metadata;
using GarlaTro.UI.Contracts.Modularity;

namespace GarlaTro.UI.Contracts.StateSerialization.Builders
{
    public class StateDataConverterBuilderWithKeys<TFrom, TTo> : IMetadataBuilder
    {
        private StateKey<TFrom> _originalKey;
        private StateKey<TTo> _targetKey;
        private BaseMetadata _builtMetadata;


        public StateDataConverterBuilderWithKeys(StateKey<TFrom> originalKey, StateKey<TTo> targetKey)
        {
            _originalKey = originalKey;
            _targetKey = targetKey;
        }

        public StateDataConverterBuilderWithKeys<TFrom, TTo> WithOriginalKey(StateKey<TFrom> originalKey)
        {
            _originalKey = originalKey;
            return this;
        }

        public StateDataConverterBuilderWithKeys<TFrom, TTo> WithTargetKey(StateKey<TTo> targetKey)
        {
            _targetKey = targetKey;
            return this;
        }

        public StateDataConverterBuilderWithKeys<TFrom, TTo> WithConverterPrerequisite(
            GarlaTro.Contracts.Prerequisites.Prerequisite<IFactory<TFrom, Task<TTo>>> converterPrerequisite)
        {
            Guard.ArgumentIsNotNull(converterPrerequisite, nameof(converterPrerequisite));

            // For example, WithConverterPrerequisite(p).WithTargetKey(k2).Build() returns metadata
            // with the earlier target key, not k2.
            _builtMetadata = new StateDataConverterMetadata<TFrom, TTo, IFactory<TFrom, Task<TTo>>>(_originalKey, _targetKey, converterPrerequisite);

            return this;
        }

        /// <summary>
        /// Accepts a prerequisite for a more specific factory type T and keeps T in the metadata
        /// type.
        /// </summary>
        public StateDataConverterBuilderWithKeys<TFrom, TTo> WithConverterPrerequisite<T>(
            GarlaTro.Contracts.Prerequisites.Prerequisite<T> converterPrerequisite)
            where T : IFactory<TFrom, Task<TTo>>
        {
            Guard.ArgumentIsNotNull(converterPrerequisite, nameof(converterPrerequisite));

            _builtMetadata = new StateDataConverterMetadata<TFrom, TTo, T>(_originalKey, _targetKey, converterPrerequisite);

            return this;
        }

        public BaseMetadata Build()
        {
            Guard.IsNotNull(_builtMetadata, () => "Converter prerequisite is not set");

            return _builtMetadata;
        }
    }
}
