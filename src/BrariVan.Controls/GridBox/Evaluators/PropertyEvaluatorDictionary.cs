/*
 * Caches one evaluator per type and path, building it with the caller's factory on the first
 * request and remembering the outcome.
 */
using System;
using System.Collections.Generic;

using GarlaTro.UI.Utility;

using Common = BrariVan.Common;

namespace BrariVan.Controls.GridBox.Evaluators
{
    internal class PropertyEvaluatorDictionary
    {
        private readonly Dictionary<EvaluatorKey, EvaluatorHolder> _evaluators = new Dictionary<EvaluatorKey, EvaluatorHolder>();


        public bool TryGetEvaluator(Type type, string path, Func<Type, string, IValueEvaluator> factory, out IValueEvaluator evaluator)
        {
            Common.Guard.ArgumentIsNotNull(type, nameof(type));
            Common.Guard.ArgumentIsNotNull(factory, nameof(factory));

            EvaluatorHolder evaluatorHolder;
            var key = new EvaluatorKey(type, path);

            if (!_evaluators.TryGetValue(key, out evaluatorHolder))
            {
                // A factory that throws is logged and stored like one that returns null, so that
                // key reports failure on every later call without retrying the factory.
                try
                {
                    _evaluators[key] = evaluatorHolder = new EvaluatorHolder(factory(type, path));
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogError(ex);

                    _evaluators[key] = evaluatorHolder = new EvaluatorHolder(null);
                }
            }

            evaluator = evaluatorHolder._Evaluator;

            // On failure the out evaluator is null, and callers fall back to another route.
            return evaluatorHolder._Success;
        }


        /// <summary>
        /// Pairs an evaluator with whether it exists, so failed lookups stay cached as entries.
        /// </summary>
        private class EvaluatorHolder
        {
            public readonly IValueEvaluator _Evaluator;

            public readonly bool _Success;


            public EvaluatorHolder(IValueEvaluator evaluator)
            {
                _Evaluator = evaluator;
                _Success = (evaluator != null);
            }
        }
    }
}
