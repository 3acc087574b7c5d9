/*
 * Provides structural equality and hash helpers for dictionaries and unordered collections, plus
 * an equality comparer for immutable sets built on them. The equality methods return early when
 * both arguments are the same reference or either is null, and can optionally treat null as equal
 * to an empty collection. The hash methods sort per-element hashes before folding them with the
 * multiplier 397, so a different enumeration order yields the same hash.
 * ImmutableSetEqualityComparer hands its work to EqualSets and GetSetHashCode, and logs both sets'
 * items when they differ.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Kept for easier usage. Containing classes are related anyway.")]
    public static class ComparerHelper
    {
        public static bool EqualDictionaries<TKey, TValue>(
            this IDictionary<TKey, TValue> x,
            IDictionary<TKey, TValue> y,
            IEqualityComparer<TValue> valueEqualityComparer = null,
            bool considerNullAndEmptyAsEqual = false)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                // Exactly one side is null here. With the flag set, null equals an empty
                // dictionary; otherwise any null/non-null pair is unequal.
                return considerNullAndEmptyAsEqual && (x ?? y).Count == 0;
            }

            if (x.Count != y.Count)
            {
                return false;
            }

            // With equal counts, finding every key of x in y means the key sets match, so values
            // can safely be compared key by key below.
            if (x.Keys.Any(k => !y.ContainsKey(k)))
            {
                return false;
            }

            valueEqualityComparer = valueEqualityComparer ?? EqualityComparer<TValue>.Default;

            return x.Keys.All(k => valueEqualityComparer.Equals(x[k], y[k]));
        }

        public static int GetDictionaryHashCode<TKey, TValue>(
            this IDictionary<TKey, TValue> dictionary,
            IEqualityComparer<TValue> valueEqualityComparer = null)
        {
            if (dictionary == null || dictionary.Count == 0)
            {
                return 0;
            }

            var hashCode = 0;

            var keyComparer = EqualityComparer<TKey>.Default;
            valueEqualityComparer = valueEqualityComparer ?? EqualityComparer<TValue>.Default;

            // Sorting by key hash makes the result independent of enumeration order. Pairs whose
            // key hashes tie keep their enumeration order, because OrderBy is stable.
            var hashCodes = dictionary
                .Select(
                    pair => new
                    {
                        keyHashCode = keyComparer.GetHashCode(pair.Key),
                        valueHashCode = valueEqualityComparer.GetHashCode(pair.Value)
                    }).OrderBy(arg => arg.keyHashCode);

            foreach (var pair in hashCodes)
            {
                // Each hash folds in as h = h * 397 ^ hash. For example, one pair with key hash 1
                // and value hash 2 gives 0 * 397 ^ 1 = 1, then 1 * 397 ^ 2 = 399.
                hashCode = (hashCode * 397) ^ pair.keyHashCode;
                hashCode = (hashCode * 397) ^ pair.valueHashCode;
            }

            return hashCode;
        }

        public static bool EqualSets<T>(this IEnumerable<T> x, IEnumerable<T> y, IEqualityComparer<T> valueComparer = null, bool considerNullAndEmptyAsEqual = false)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                // With the flag set, null equals any sequence that yields no items.
                return considerNullAndEmptyAsEqual && !(x ?? y).Any();
            }

            // The HashSet collapses duplicates and SetEquals ignores duplicates in y, so [1, 1, 2]
            // equals [2, 1]. A null valueComparer makes the HashSet use the default comparer.
            return new HashSet<T>(x, valueComparer).SetEquals(y);
        }

        /// <summary>
        /// Sorting the element hashes makes the result order-independent. Null and empty sequences
        /// both hash to 0, and comparer must be non-null because it is called for each element.
        /// </summary>
        public static int GetSetHashCode<T>(this IEnumerable<T> x, IEqualityComparer<T> comparer)
        {
            if (x == null)
            {
                return 0;
            }

            var hashCode = 0;

            foreach (var i in x.Select(comparer.GetHashCode).OrderBy(i => i))
            {
                hashCode = (hashCode*397) ^ i;
            }

            return hashCode;
        }

        public static IEqualityComparer<IImmutableSet<T>> CreateImmutableSetEqualityComparer<T>(IEqualityComparer<T> valueComparer = null, bool considerNullAndEmptyAsEqual = false)
        {
            return new ImmutableSetEqualityComparer<T>(valueComparer, considerNullAndEmptyAsEqual);
        }

        public class ImmutableSetEqualityComparer<T> : IEqualityComparer<IImmutableSet<T>>
        {
            private readonly bool _considerNullAndEmptyAsEqual;
            private readonly IEqualityComparer<T> _valueComparer;

            /// <summary>
            /// A null valueComparer falls back to the default comparer for T, so the stored
            /// comparer is never null.
            /// </summary>
            public ImmutableSetEqualityComparer(IEqualityComparer<T> valueComparer = null, bool considerNullAndEmptyAsEqual = false)
            {
                _considerNullAndEmptyAsEqual = considerNullAndEmptyAsEqual;
                _valueComparer = valueComparer ?? EqualityComparer<T>.Default;
            }

            public bool Equals(IImmutableSet<T> x, IImmutableSet<T> y)
            {
                var equals = x.EqualSets(y, _valueComparer, _considerNullAndEmptyAsEqual);

                if (!equals)
                {
                    // On a mismatch, logs a header at Info level, then every item of x, then every
                    // item of y; a null set is logged as having no items.
                    LogManager.GetCurrentClassLogger().Info(m => m(@"Equals None (for control then type)"));
                    foreach (var setItem in x ?? Enumerable.Empty<T>())
                    {
                        LogManager.GetCurrentClassLogger().Info(m => m(@"    {0}", setItem));
                    }

                    foreach (var setItem in y ?? Enumerable.Empty<T>())
                    {
                        LogManager.GetCurrentClassLogger().Info(m => m(@"    {0}", setItem));
                    }
                }

                return equals;
            }

            public int GetHashCode(IImmutableSet<T> obj)
            {
                return obj.GetSetHashCode(_valueComparer);
            }
        }
    }
}
