namespace BrariVan.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using JetBrains.Annotations;

    /// <summary>
    /// Enumerable extension mechanism.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Returns the maximum value element of the list.
        /// If several elements are equal to the maximum calculated, the first of such elements is returned.
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="selector">The selector.</param>
        /// <returns>The maximum element in the list.</returns>
        public static TSource MaxBy<TSource, TKey>([NotNull]this IEnumerable<TSource> source, [NotNull] Func<TSource, TKey> selector)
        {
            Guard.ArgumentIsNotNull(source, "source");
            Guard.ArgumentIsNotNull(selector, "selector");

            // Uses Comparer<TKey>.Default, under which null compares below every non-null key.
            return source.MaxBy(selector, Comparer<TKey>.Default);
        }

        /// <summary>
        /// Returns the maximum value element of the list.
        /// If several elements are equal to the maximum calculated, the first of such elements is returned.
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TKey">The type of the key.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="selector">The selector.</param>
        /// <param name="comparer">The comparer.</param>
        /// <returns>The maximum element in the list.</returns>
        public static TSource MaxBy<TSource, TKey>([NotNull] this IEnumerable<TSource> source, [NotNull] Func<TSource, TKey> selector, [NotNull] IComparer<TKey> comparer)
        {
            Guard.ArgumentIsNotNull(source, "source");
            Guard.ArgumentIsNotNull(selector, "selector");
            Guard.ArgumentIsNotNull(comparer, "comparer");

            // Records whether any element has been seen, so the default(TKey) seed is never
            // compared with a real key.
            var defined = false;
            var maxItem = default(TSource);
            // The result selector ignores the key and returns the element that produced the
            // maximum.
            var max = source.Aggregate(
                default(TKey),
                (val, item) =>
                {
                    var i = selector(item);
                    // Ties keep the current maximum: for keys 3, 5, 5 the first element with key 5
                    // is returned. The first element is always taken, whatever its key.
                    if (defined && comparer.Compare(i, val) <= 0)
                    {
                        return val;
                    }

                    defined = true;
                    maxItem = item;
                    return i;
                },
                val => maxItem);

            // An empty source leaves the flag false and fails this check instead of returning a
            // default element.
            Guard.IsTrue(defined);
            return max;
        }

        /// <summary>
        /// Performs an action on each item in the source.
        /// </summary>
        /// <typeparam name="T">The type of each item in the <paramref name="items"/>.</typeparam>
        /// <param name="items">Collection of items.</param>
        /// <param name="actionToPerform">The action to be performed on each iterm of the source.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0#",
            Justification = "False positive for NotNull.")]
        public static void Foreach<T>([NotNull] this IEnumerable items, [NotNull] Action<T> actionToPerform)
        {
            Guard.ArgumentIsNotNull(items, "items");
            Guard.ArgumentIsNotNull(actionToPerform, "actionToPerform");

            foreach (var item in items)
            {
                // Each item is cast to T. An item of another type throws InvalidCastException
                // after the earlier items have already been processed.
                actionToPerform((T)item);
            }
        }

        /// <summary>
        /// Performs an action on each item in the source.
        /// </summary>
        /// <typeparam name="T">The type of each item in the <paramref name="items"/>.</typeparam>
        /// <param name="items">Collection of items.</param>
        /// <param name="actionToPerform">The action to be performed on each iterm of the source.</param>
        public static void Foreach<T>([NotNull] this IEnumerable<T> items, [NotNull] Action<T> actionToPerform)
        {
            Guard.ArgumentIsNotNull(items, "items");
            Guard.ArgumentIsNotNull(actionToPerform, "actionToPerform");

            // Runs eagerly, unlike LINQ operators.
            foreach (var item in items)
            {
                actionToPerform(item);
            }
        }

        /// <summary>Excludes the elements of the specified values from the list.</summary>
        /// <typeparam name="T">The type of the elements.</typeparam>
        /// <param name="items">The items.</param>
        /// <param name="except">The array of values to be compared.</param>
        /// <returns>The list of items not indicated in the <paramref name="except"/> array.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "0#",
            Justification = "False positive for NotNull.")]
        public static IEnumerable<T> Except<T>(this IEnumerable<T> items, params T[] except)
        {
            // The cast selects the LINQ Except rather than this method again. The result is lazy
            // and set-based: 1, 2, 2, 3 except 3 yields 1, 2.
            return items.Except((IEnumerable<T>)except);
        }

        /// <summary>Checks whether the specified items is null or empty.</summary>
        /// <typeparam name="T">The type of the elements.</typeparam>
        /// <param name="self">The items to check.</param>
        /// <returns><c>true</c> if the collection is null or empty, otherwise <c>false</c>.</returns>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> self)
        {
            // Any reads at most the first element, which a sequence that can only be enumerated
            // once would lose.
            return self == null || !self.Any();
        }
    }
}
