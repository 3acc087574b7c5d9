/*
 * Builds an IEqualityComparer<T> from two delegates. The delegates must agree with each other:
 * items that the equality delegate calls equal must get the same hash, or hashing collections will
 * not find them.
 */
using System;
using System.Collections.Generic;

using BrariVan.Common;
using JetBrains.Annotations;

namespace BrariVan.Scaffolding
{
    public class LambdaEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, int> _getHashCode;
        private readonly Func<T, T, bool> _getEquals;

        public LambdaEqualityComparer([NotNull] Func<T, int> getHashCode, [NotNull] Func<T, T, bool> getEquals)
        {
            _getHashCode = getHashCode;
            _getEquals = getEquals;
        }

        public bool Equals(T x, T y) => _getEquals(x, y);

        public int GetHashCode(T obj) => _getHashCode(obj);
    }
}
