/*
 * Gets the open generic method called in a lambda, such as M<> from x => x.M<int>().
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace BrariVan.Synapse.Client
{
    internal static class ReflectionHelper
    {
        public static MethodInfo GetGenericMethodDefinition<T1, T2>(Expression<Func<T1, T2>> expr)
        {
            if (expr == null)
            {
                throw new ArgumentNullException(nameof(expr));
            }
            // Throws unless the body is a direct call to a generic method.
            return ((MethodCallExpression)expr.Body).Method.GetGenericMethodDefinition();
        }
    }
}
