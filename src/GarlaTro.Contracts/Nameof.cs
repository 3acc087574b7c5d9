using System;
using System.Linq.Expressions;

namespace GarlaTro.Contracts
{
    /// <summary>
    /// Provides access to member names in a safe manner. Used to retrieve property names when implementing INotifyPropertyChanged.
    /// </summary>
    public static class Nameof<T>
    {
        /// <summary>
        /// Only the outermost member access is used: x =&gt; x.A.B yields "B". Method calls or
        /// converted value types throw.
        /// </summary>
        public static string Property<TProp>(Expression<Func<T, TProp>> expression)
        {
            var body = expression.Body as MemberExpression;
            if (body == null)
                throw new ArgumentException("'expression' should be a member expression");
            return body.Member.Name;
        }
    }
}
