/*
 * Decides whether two windows match, checking state, title and title-override flag in every case
 * and, depending on the mode, window ID, size, location, active status and the tab set, which is
 * compared through the supplied tab comparer. It also reports whether a window is empty, meaning
 * null, without tabs or with a null tab list, and Equals uses that when one side is null.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces.LayoutComparer
{
    internal sealed class WindowDtoEqualityComparer : IEmptyAndEqualityComparer<WindowDto>
    {
        /// <summary>
        /// Applied to individual tabs inside the set comparison; the factory builds it with the
        /// same mode as this comparer.
        /// </summary>
        private readonly IEqualityComparer<TabDto> _tabsEqualityComparer;
        private readonly bool _compareUiKeys;
        private readonly bool _compareActiveStatus;
        private readonly bool _considerEmptyEqualToNull;
        private readonly bool _compareSize;
        private readonly bool _compareLocation;
        private readonly bool _compareTabs;

        /// <summary>
        /// Mode flags are captured once; the tab comparer is consulted only when CompareTabs is
        /// set.
        /// </summary>
        public WindowDtoEqualityComparer(IEqualityComparer<TabDto> tabsEqualityComparer, CompareLayoutMode compareLayoutMode)
        {
            _compareUiKeys = compareLayoutMode.HasFlag(CompareLayoutMode.CompareUiKeys);
            _compareActiveStatus = compareLayoutMode.HasFlag(CompareLayoutMode.CompareActiveStatus);
            _considerEmptyEqualToNull = compareLayoutMode.HasFlag(CompareLayoutMode.ConsiderEmptyEqualToNull);
            _compareSize = compareLayoutMode.HasFlag(CompareLayoutMode.CompareSize);
            _compareLocation = compareLayoutMode.HasFlag(CompareLayoutMode.CompareLocation);
            _compareTabs = compareLayoutMode.HasFlag(CompareLayoutMode.CompareTabs);
            _tabsEqualityComparer = tabsEqualityComparer;
        }

        public bool Equals(WindowDto x, WindowDto y)
        {
            // The same instance, including both arguments being null, is equal at once.
            if (ReferenceEquals(x, y))
                return true;
            // With ConsiderEmptyEqualToNull set, a null window equals a window with no tabs. Without it,
            // null equals only null.
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return _considerEmptyEqualToNull && IsEmpty(x ?? y);

            // Fields are checked in turn, returning false at the first mismatch, with the tab set
            // checked last.
            if (_compareUiKeys)
            {
                if (!x.WindowId.Equals(y.WindowId))
                    return false;
            }

            if (_compareSize)
            {
                if (!x.Size.Equals(y.Size))
                    return false;
            }

            if (_compareLocation)
            {
                if (!x.Location.Equals(y.Location))
                    return false;
            }

            // WindowState and title are compared regardless of mode; string.Equals on two strings
            // is ordinal, so titles that differ only in case do not match.
            if (x.WindowState != y.WindowState)
                return false;
            if (_compareActiveStatus && x.IsActive != y.IsActive)
                return false;
            if (!string.Equals(x.Title, y.Title))
                return false;
            if (x.IsTitleOverriden != y.IsTitleOverriden)
                return false;

            // Tabs are compared as sets, so their order does not matter; ConsiderEmptyEqualToNull also makes
            // a null tab list match an empty one.
            if (_compareTabs &&
                !ComparerHelper.EqualSets(x.GetTabs(), y.GetTabs(), _tabsEqualityComparer, _considerEmptyEqualToNull))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts the tabs of the window; a null window or a null tab list gives a null count,
        /// which is treated like zero. For example, a window with three tabs is not empty.
        /// </summary>
        public bool IsEmpty(WindowDto arg)
        {
            var tabsCount = arg?.GetTabs()?.Count();
            return tabsCount == null || tabsCount == 0;
        }

        /// <summary>
        /// Follows the same flags as Equals so that equal windows get equal hashes; the WindowState
        /// enum value is folded in as its integer.
        /// </summary>
        public int GetHashCode(WindowDto obj)
        {
            unchecked
            {
                int hashCode = 0;

                if (_compareUiKeys)
                {
                    hashCode = (hashCode * 397) ^ obj.WindowId.GetHashCode();
                }

                if (_compareSize)
                {
                    hashCode = (hashCode * 397) ^ obj.Size.GetHashCode();
                }

                if (_compareLocation)
                {
                    hashCode = (hashCode * 397) ^ obj.Location.GetHashCode();
                }

                hashCode = (hashCode * 397) ^ (int) obj.WindowState;
                if (_compareActiveStatus)
                {
                    hashCode = (hashCode * 397) ^ obj.IsActive.GetHashCode();
                }

                hashCode = (hashCode * 397) ^ (obj.Title != null ? obj.Title.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj.IsTitleOverriden.GetHashCode();

                // The tab set is hashed only when CompareTabs is on, as in Equals.
                if (_compareTabs)
                {
                    hashCode = (hashCode * 397) ^ ComparerHelper.GetSetHashCode(obj.GetTabs(), _tabsEqualityComparer);
                }
                return hashCode;
            }
        }
    }
}
