using System;
using System.Linq.Expressions;

namespace BrariVan.Toolbar.Foundation.UI.Common
{
    /// <summary>
    /// Property names taken from lambdas (() => Prop, x => x.Prop), so a rename keeps change
    /// notifications and validation lookups in step.
    /// </summary>
    public static class PropertySupport
    {
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return MemberName(propertyExpression);
        }

        public static string GetParameterName<TOwner, TValue>(Expression<Func<TOwner, TValue>> propertyExpression)
        {
            return MemberName(propertyExpression);
        }

        private static string MemberName(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            if (body is MemberExpression member)
                return member.Member.Name;
            throw new ArgumentException("The expression does not name a property.", nameof(expression));
        }
    }
}
