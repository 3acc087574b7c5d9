/*
 * Compares two lists element by element using default equality. Two null references count as
 * equal, while one null against a list does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DB.ProtoBuf.Common
{
    public static class SequenceEqualHelper
    {
        public static bool SequentialCompare<T>(IList<T> left, IList<T> right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return false;
            }

            // The Count check rejects lists of different lengths before SequenceEqual walks
            // through any elements.
            return left.Count == right.Count && left.SequenceEqual(right);
        }
    }    
}
