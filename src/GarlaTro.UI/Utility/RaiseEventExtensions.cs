using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq.Expressions;
using BrariVan.Common;

namespace GarlaTro.UI.Utility
{
    /// <summary>
    /// Raises an event from its sender when it has handlers, and makes the property-changed
    /// arguments of a property once per name.
    /// </summary>
    public static class RaiseEventExtensions
    {
        private static readonly ConcurrentDictionary<string, PropertyChangedEventArgs> PropertyChangedArguments = new ConcurrentDictionary<string, PropertyChangedEventArgs>();

        public static void RaiseEvent(this object sender, EventHandler handler, EventArgs e)
        {
            handler?.Invoke(sender, e);
        }

        public static void RaiseEvent<TEventArgs>(this object sender, EventHandler<TEventArgs> handler, TEventArgs e)
        {
            handler?.Invoke(sender, e);
        }

        public static void RaiseEvent(this object sender, PropertyChangedEventHandler handler, PropertyChangedEventArgs e)
        {
            handler?.Invoke(sender, e);
        }

        /// <summary>
        /// The property is named by a member access on the lambda's parameter, e.g. x => x.Width.
        /// </summary>
        public static PropertyChangedEventArgs GetPropertyChangedEventArgs<T, TProperty>(Expression<Func<T, TProperty>> property)
        {
            Guard.ArgumentIsNotNull(property, nameof(property));

            Expression body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            var member = body as MemberExpression;
            Guard.IsTrue(member != null, () => "The expression should name a property: " + property);

            return PropertyChangedArguments.GetOrAdd(member.Member.Name, name => new PropertyChangedEventArgs(name));
        }
    }
}
