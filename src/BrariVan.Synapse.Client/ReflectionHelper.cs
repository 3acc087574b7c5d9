/*
 * Returns the open generic definition of the method called in a lambda body, e.g. x => x.First()
 * yields Enumerable.First<TSource>; a body that is not a call throws InvalidCastException.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace BrariVan.Synapse.Client
{
    public static class ReflectionHelper
    {
        public static MethodInfo GetGenericMethodDefinition<T1, T2>(Expression<Func<T1, T2>> expr)
        {
            var methodCallExpression = (MethodCallExpression)expr.Body;
            return methodCallExpression.Method.GetGenericMethodDefinition();
        }
    }
}
