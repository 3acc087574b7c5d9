/*
 * Holds an immutable, ordered snapshot of grid sort descriptions with value equality, plus static
 * helpers that split and rebuild such sequences. Equality and hashing both follow element order.
 * The helpers separate the manual entries that trail the last Auto entry from the rest, and they
 * rebuild a list by placing user-chosen sorts ahead of default sorts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BrariVan.Common;
using BrariVan.Common.Helpers;

namespace BrariVan.Controls.GridBox
{
    public class SortDescriptions : IEnumerable<GridBoxSortDescription>
    {
        /// <summary>
        /// Shared instance with no entries, used where no sorting applies.
        /// </summary>
        internal static readonly SortDescriptions Empty = new SortDescriptions(Enumerable.Empty<GridBoxSortDescription>());
        private readonly GridBoxSortDescription[] _sortDescriptions;

        internal SortDescriptions(IEnumerable<GridBoxSortDescription> sortDescription)
        {
            Guard.ArgumentIsNotNull(sortDescription, "sortDescription");
            // Copied to an array so later changes to the source sequence do not affect this
            // instance.
            _sortDescriptions = sortDescription.ToArray();
        }

        public static bool operator ==(SortDescriptions left, SortDescriptions right)
        {
            // The static object.Equals handles null on either side before reaching the
            // type-checked override.
            return Equals(left, right);
        }

        public static bool operator !=(SortDescriptions left, SortDescriptions right)
        {
            return !Equals(left, right);
        }

        public IEnumerator<GridBoxSortDescription> GetEnumerator()
        {
            return (_sortDescriptions ?? Enumerable.Empty<GridBoxSortDescription>()).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return (_sortDescriptions ?? Enumerable.Empty<GridBoxSortDescription>()).GetEnumerator();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SortDescriptions) obj);
        }

        public override int GetHashCode()
        {
            if (_sortDescriptions == null)
            {
                return 0;
            }
            // Element hashes are combined in order, matching the order-sensitive SequenceEqual
            // used for equality.
            return _sortDescriptions.Select(i => i.GetHashCode()).Aggregate(0, (x, y) => HashCodeHelper.CombineHashCode(x, y));
        }

        internal static IEnumerable<GridBoxSortDescription> GetAutoSortDescriptions(IEnumerable<GridBoxSortDescription> sortDescriptions)
        {
            Guard.ArgumentIsNotNull(sortDescriptions, "sortDescriptions");

            // Drops the trailing non-Auto entries and keeps everything up to the last Auto. For
            // [M1, A1, M2] it gives [M1, A1], and with no Auto entry it gives an empty sequence.
            return sortDescriptions.Reverse().SkipWhile(i => i.SortingMode != SortingMode.Auto).Reverse();
        }

        internal static IEnumerable<GridBoxSortDescription> GetManualSortDescriptions(IEnumerable<GridBoxSortDescription> sortDescriptions)
        {
            Guard.ArgumentIsNotNull(sortDescriptions, "sortDescriptions");

            // Keeps only the trailing non-Auto entries, so [M1, A1, M2] gives [M2] and the result
            // complements GetAutoSortDescriptions.
            return sortDescriptions.Reverse().TakeWhile(i => i.SortingMode != SortingMode.Auto).Reverse();
        }

        internal static IEnumerable<GridBoxSortDescription> ReintegrateWithDefaultSort(IEnumerable<GridBoxSortDescription> sortDescriptions)
        {
            Guard.ArgumentIsNotNull(sortDescriptions, "sortDescriptions");

            var sortDescList = sortDescriptions.ToList();
            var userDescendingSortDescList = sortDescList.Where(i => !i.DefaultSortDirection.HasValue).ToList();
            var sortedColumnKeys = userDescendingSortDescList.Select(i => i.ColumnKey).Distinct();

            // User sorts, those without a DefaultSortDirection, come first in their given order.
            // They are followed by default sorts on columns the user has not sorted, ordered by
            // DefaultSortOrder, where a missing order sorts first as int.MinValue. For [X user, Y
            // default order 2, X default order 1, Z default no order] the result is [X user, Z,
            // Y].
            return userDescendingSortDescList.Concat(sortDescList.OrderBy(i => i.DefaultSortOrder.GetValueOrDefault(int.MinValue)).Where(i => i.DefaultSortDirection != null && !sortedColumnKeys.Contains(i.ColumnKey)));
        }

        private bool Equals(SortDescriptions other)
        {
            return _sortDescriptions.SequenceEqual(other._sortDescriptions);
        }
    }
}
