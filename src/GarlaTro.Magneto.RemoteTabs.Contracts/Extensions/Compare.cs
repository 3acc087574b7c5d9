/*
 * Builds equality comparers from a key selector, so LINQ operations can compare items by one
 * derived value; DistinctBy passes such a comparer to Distinct.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Extensions
{

    public static class Compare
    {
        public static IEnumerable<T> DistinctBy<T, TIdentity>(this IEnumerable<T> source, Func<T, TIdentity> identitySelector)
        {
            return source.Distinct(Compare.By(identitySelector));
        }

        public static IEqualityComparer<TSource> By<TSource, TIdentity>(Func<TSource, TIdentity> identitySelector)
        {
            return new Compare.DelegateComparer<TSource, TIdentity>(identitySelector);
        }

        private class DelegateComparer<T, TIdentity> : IEqualityComparer<T>
        {
            private readonly Func<T, TIdentity> identitySelector;

            public DelegateComparer(Func<T, TIdentity> identitySelector)
            {
                this.identitySelector = identitySelector;
            }

            public bool Equals(T x, T y)
            {
                // Uses static object.Equals, so two null keys count as equal and a null key never
                // equals a non-null one.
                return Equals(identitySelector(x), identitySelector(y));
            }

            public int GetHashCode(T obj)
            {
                // The key must not be null here, because calling GetHashCode on it would throw.
                return identitySelector(obj).GetHashCode();
            }
        }
    }
}
