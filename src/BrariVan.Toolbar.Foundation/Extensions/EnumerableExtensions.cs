using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation.Collections;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Pairs each item of the left side with the right item of the same key, or with default
        /// when the right side has none; every left item appears, in order.
        /// </summary>
        public static IEnumerable<TResult> LeftJoin<TLeft, TRight, TKey, TResult>(this IEnumerable<TLeft> left, IEnumerable<TRight> right,
            Func<TLeft, TKey> leftKeySelector, Func<TRight, TKey> rightKeySelector, Func<TLeft, TRight, TResult> resultSelector)
        {
            return left.GroupJoin(right, leftKeySelector, rightKeySelector, (l, matches) => resultSelector(l, matches.FirstOrDefault()));
        }

        /// <summary>
        /// Runs the action on each item, in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// A read-only copy of the items, taken now.
        /// </summary>
        public static IReadOnlyArray<T> ToReadOnlyArray<T>(this IEnumerable<T> items)
        {
            return new ReadOnlyArray<T>(items.ToList());
        }

        /// <summary>
        /// Keeps the first item seen for each key, in order.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            return items.Where(item => seen.Add(keySelector(item)));
        }
    }
}
