/*
 * Passes a value through the optional converter in its ConverterInfo. When there is no
 * ConverterInfo or no converter, the value comes back unchanged; the other evaluators call this as
 * their last step.
 */
using System;

namespace BrariVan.Controls.GridBox.Evaluators
{
    internal class BaseEvaluator : IValueEvaluator
    {
        protected readonly ConverterInfo _ConverterInfo;


        public BaseEvaluator(ConverterInfo converterInfo)
        {
            _ConverterInfo = converterInfo;
        }

        public virtual object Evaluate(object source)
        {
            if (_ConverterInfo == null || _ConverterInfo.Converter == null)
            {
                return source;
            }

            return _ConverterInfo.Converter.Convert(source, typeof(object), _ConverterInfo.ConverterParameter, _ConverterInfo.CultureInfo);
        }
    }
}
