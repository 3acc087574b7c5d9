/*
 * Chooses how to read a binding's value from a source. A plain Binding is turned into a cached
 * reflection-based path or property evaluator, and anything else, or a path that cannot be built,
 * falls back to evaluating the real binding on a hidden element. The last successful evaluator and
 * its key are kept, so repeated sources of the same type skip even the dictionary lookup.
 */
using System;
using System.Windows.Data;

using BrariVan.Common;

namespace BrariVan.Controls.GridBox.Evaluators
{
    internal class GridBoxAdvancedValueEvaluator : IValueEvaluator
    {
        private readonly PropertyEvaluatorDictionary _evaluatorDictionary = new PropertyEvaluatorDictionary();
        private readonly Lazy<IValueEvaluator> _bindingEvaluator;
        private readonly Binding _binding;

        private EvaluatorKey? _latestUsedKey;
        private IValueEvaluator _latest;


        public GridBoxAdvancedValueEvaluator(BindingBase binding)
        {
            Guard.ArgumentIsNotNull(binding, nameof(binding));

            // MultiBinding and other non-Binding kinds leave this null and always take the binding
            // route.
            _binding = binding as Binding;
            // Lazy, so the hidden element is only built when a fallback is needed.
            _bindingEvaluator = new Lazy<IValueEvaluator>(() => new BindingValueEvaluator(binding));
        }


        public object Evaluate(object source)
        {
            Guard.ArgumentIsNotNull(source, nameof(source));

            if (_binding == null)
            {
                return _bindingEvaluator.Value.Evaluate(source);
            }

            var path = _binding.Path != null ? _binding.Path.Path : null;
            var type = source.GetType();

            var newKey = new EvaluatorKey(type, path);
            if (_latest != null && _latestUsedKey != null && newKey.Equals(_latestUsedKey.Value))
            {
                return _latest.Evaluate(source);
            }

            var converterInfo = ConverterInfo.GetFrom(_binding);

            IValueEvaluator evaluator;
            if (PathEvaluator.TryCreateEvaluator(_evaluatorDictionary, type, path, converterInfo, out evaluator))
            {
                _latestUsedKey = newKey;
                _latest = evaluator;

                return evaluator.Evaluate(source);
            }

            return _bindingEvaluator.Value.Evaluate(source);
        }
    }
}
