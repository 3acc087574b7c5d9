/*
 * Reads one named property from objects of a fixed type and passes the result through the
 * converter. The getter is built once in the constructor. An ordinary property becomes a compiled
 * expression that casts the object to the type and boxes the value, while a dynamic object without
 * such a CLR property gets a C# runtime-binder member lookup instead. If the expression cannot be
 * built, the constructor throws, and the evaluator dictionary records that as a failed key.
 */
using System;
using System.Dynamic;
using System.Linq.Expressions;
using System.Reflection;

using Microsoft.CSharp.RuntimeBinder;

using Common = BrariVan.Common;

namespace BrariVan.Controls.GridBox.Evaluators
{
    internal class PropertyEvaluator : BaseEvaluator
    {
        private readonly Type _type;
        private readonly string _propertyName;

        private readonly Func<object, object> _propertyGetter;
        private System.Runtime.CompilerServices.CallSite<Func<System.Runtime.CompilerServices.CallSite, object, object>> _dynamicCallSiteBinder;


        public PropertyEvaluator(Type type, string propertyName, ConverterInfo converterInfo)
            : base(converterInfo)
        {
            Common.Guard.ArgumentIsNotNull(type, nameof(type));
            Common.Guard.ArgumentIsNotNull(propertyName, nameof(propertyName));
            Common.Guard.ArgumentSatisfies(!string.IsNullOrWhiteSpace(propertyName), nameof(propertyName));

            _type = type;
            _propertyName = propertyName;
            _propertyGetter = CreatePropertyGetter();
        }


        public override object Evaluate(object source)
        {
            Common.Guard.ArgumentIsNotNull(source, nameof(source));

            // The getter casts to the type given at construction, so callers must pass instances
            // of that type; the dictionaries key evaluators by runtime type to keep this true.
            var value = _propertyGetter(source);

            return base.Evaluate(value);
        }

        private object EvaluateProperty(object source)
        {
            return _dynamicCallSiteBinder.Target(_dynamicCallSiteBinder, source);
        }

        private Func<object, object> CreatePropertyGetter()
        {
            // GetProperty finds public members only, so a dynamic type's own public property still
            // takes the compiled path.
            if ((_type.GetProperty(_propertyName) == null) && typeof(IDynamicMetaObjectProvider).IsAssignableFrom(_type))
            {
                _dynamicCallSiteBinder = System.Runtime.CompilerServices.CallSite<Func<System.Runtime.CompilerServices.CallSite, object, object>>.Create(
                    Microsoft.CSharp.RuntimeBinder.Binder.GetMember(CSharpBinderFlags.None, _propertyName, typeof(PropertyEvaluator), new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null) })
                );
                
                return EvaluateProperty;
            }

            var parameter = Expression.Parameter(typeof(object));
            var converted = Expression.Convert(parameter, _type);
            var property = Expression.Property(converted, _propertyName);
            var gettedValue = Expression.Convert(property, typeof(object));

            var expression = Expression.Lambda<Func<object, object>>(gettedValue, parameter);

            return expression.Compile();
        }
    }
}
