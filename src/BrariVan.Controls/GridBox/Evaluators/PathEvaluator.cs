/*
 * Reads a dotted property path such as "Order.Customer.Name" one step at a time. Each step fetches
 * a converter-less property evaluator from the shared dictionary, keyed by that step's runtime
 * type, and the binding's converter runs once on the final value. TryCreateEvaluator decides, on
 * first use of a type and path, whether the path needs this walk, a single property evaluator or
 * only the converter.
 */
using System;
using System.Linq;

using BrariVan.Common;

namespace BrariVan.Controls.GridBox.Evaluators
{
    internal class PathEvaluator : BaseEvaluator
    {
        private readonly PropertyEvaluatorDictionary _evaluatorDictionary;
        private readonly string[] _pathItems;


        private PathEvaluator(PropertyEvaluatorDictionary evaluatorDictionary, ConverterInfo converterInfo, params string[] pathItems)
            : base(converterInfo)
        {
            _evaluatorDictionary = evaluatorDictionary;
            _pathItems = pathItems;
        }


        public static bool TryCreateEvaluator(PropertyEvaluatorDictionary evaluatorDictionary, Type type, string path, ConverterInfo converterInfo, out IValueEvaluator evaluator)
        {
            Guard.ArgumentIsNotNull(evaluatorDictionary, nameof(evaluatorDictionary));
            Guard.ArgumentIsNotNull(type, nameof(type));

            return evaluatorDictionary.TryGetEvaluator(type, path, (t, p) => CreateEvaluator(evaluatorDictionary, type, path, converterInfo), out evaluator);
        }


        public override object Evaluate(object source)
        {
            Guard.ArgumentIsNotNull(source, nameof(source));

            var target = source;
            foreach (var pathItem in _pathItems)
            {
                if (target == null)
                {
                    break;
                }

                // Step evaluators carry no converter, since only the final value should be
                // converted.
                Func<Type, string, IValueEvaluator> factory = (type, propertyName) => new PropertyEvaluator(type, propertyName, null);
                if (!_evaluatorDictionary.TryGetEvaluator(target.GetType(), pathItem, factory, out var evaluator))
                {
                    // A step that cannot be read ends the walk, and null then goes to the
                    // converter.
                    target = null;
                    break;
                }

                // The runtime type of each intermediate value decides the next lookup, so
                // properties are found on the actual object rather than on a declared type.
                target = evaluator.Evaluate(target);
            }

            return base.Evaluate(target);
        }


        private static IValueEvaluator CreateEvaluator(PropertyEvaluatorDictionary evaluatorDictionary, Type type, string path, ConverterInfo converterInfo)
        {
            // An empty or null path binds to the source itself, so only the converter runs.
            if (string.IsNullOrEmpty(path))
            {
                return new BaseEvaluator(converterInfo);
            }

            // Empty segments are dropped, so "A..B" walks A then B.
            var pathItems = path.Split('.').Where(i => !string.IsNullOrEmpty(i)).ToArray();
            if (pathItems.Length == 1)
            {
                return new PropertyEvaluator(type, path, converterInfo);
            }

            return new PathEvaluator(evaluatorDictionary, converterInfo, pathItems);
        }
    }
}
