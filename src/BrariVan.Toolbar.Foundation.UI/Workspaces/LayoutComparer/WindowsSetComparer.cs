/*
 * Compares two collections of window layout items as sets, with each item matched by the given
 * WindowLayoutItemComparer. Its ConsiderEmptyEqualToNull flag makes a null collection equal to one
 * with no items. Hashing goes through the set hash helper with the same item comparer.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces.LayoutComparer
{
    internal class WindowsSetComparer : IEmptyAndEqualityComparer<IEnumerable<WindowLayoutItem>>
    {
        private readonly WindowLayoutItemComparer _layoutItemComparer;
        private readonly bool _considerEmptyEqualToNull;

        public WindowsSetComparer(WindowLayoutItemComparer layoutItemComparer, CompareLayoutMode compareLayoutMode)
        {
            _layoutItemComparer = layoutItemComparer;
            _considerEmptyEqualToNull = compareLayoutMode.HasFlag(CompareLayoutMode.ConsiderEmptyEqualToNull);
        }

        public bool Equals(IEnumerable<WindowLayoutItem> x, IEnumerable<WindowLayoutItem> y)
        {
            // Two nulls are equal here, so the null branch below always has exactly one null side.
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
            {
                // With the flag set, null versus an empty list is equal, while null versus a list
                // with one item is not.
                if (_considerEmptyEqualToNull)
                    return IsEmpty(x ?? y);
                return false;
            }
            // Element order does not matter; matching is done by the item comparer, and the flag
            // is passed along.
            return x.EqualSets(y, _layoutItemComparer, _considerEmptyEqualToNull);
        }

        public int GetHashCode(IEnumerable<WindowLayoutItem> obj)
        {
            unchecked
            {
                // (0 * 397) ^ h equals h, so the result is the set hash of the items under the
                // item comparer.
                return (0 * 397) ^ obj.GetSetHashCode(_layoutItemComparer);
            }
        }

        public bool IsEmpty(IEnumerable<WindowLayoutItem> arg)
        {
            // Count() walks the whole sequence, and a null sequence yields no count. Null and zero
            // items both count as empty.
            var count = arg?.Count();
            return !count.HasValue || count.Value == 0;
        }
    }
}
