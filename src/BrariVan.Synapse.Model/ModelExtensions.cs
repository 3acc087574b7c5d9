/*
 * Provides an order-sensitive, element-by-element equality test for two sequences, comparing
 * elements with the default equality comparer.
 */
using System;
using System.Collections.Generic;

namespace BrariVan.Synapse.Model
{
    public static class ModelExtensions
    {
        public static bool SequenceContentEquals<TElement>(this IEnumerable<TElement> left,
                                                           IEnumerable<TElement> right)
            where TElement : IEquatable<TElement>
        {
            // This also covers both arguments being null. A single null argument throws when it is
            // enumerated.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            var leftEnumerator = left.GetEnumerator();
            var rightEnumerator = right.GetEnumerator();
            var result = true;
            bool leftHasNext, rightHasNext;
            // The non-short-circuit & advances both enumerators on every step, so when one runs
            // out the flags hold the true state of each. For example, [a, b] against [a, b, c]
            // leaves leftHasNext false and rightHasNext true, and the length check then returns
            // false.
            while ((leftHasNext = leftEnumerator.MoveNext()) & (rightHasNext = rightEnumerator.MoveNext()))
            {
                if (!EqualityComparer<TElement>.Default.Equals(leftEnumerator.Current, rightEnumerator.Current))
                {
                    result = false;
                    break;
                }
            }

            // result alone is not enough, because it stays true when one sequence is a prefix of
            // the other.
            return result && leftHasNext == rightHasNext;
        }
    }
}
