/*
 * Tells whether a given object could be stored in a variable of the given type.
 */
using System;
using BrariVan.Common;
using JetBrains.Annotations;

namespace BrariVan.Scaffolding.Extensions
{
    [PublicAPI]
    public static class TypeExtensions
    {
        public static bool IsAssignableFromInstance(this Type type, object instance)
            => type.IsAssignableFromInstance<object>(instance);

        [System.Diagnostics.Contracts.Pure]
        public static bool IsAssignableFromInstance<T>(this Type type, T instance)
        {
            Guard.ArgumentIsNotNull(type, nameof(type));

            // A null instance fits any reference type or any Nullable<T>. For example,
            // typeof(string) gives true, typeof(int) gives false and typeof(int?) gives true.
            if (instance == null)
            {
                return type.IsValueType == false || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
            }

            // The runtime type is checked, so a subclass instance or a boxed value is judged by
            // what it actually is, not by T.
            var foundType = instance.GetType();
            return type.IsAssignableFrom(foundType);
        }
    }
}
