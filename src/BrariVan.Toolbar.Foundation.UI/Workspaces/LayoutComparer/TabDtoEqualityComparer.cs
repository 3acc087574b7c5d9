/*
 * Decides whether two tabs look the same, always comparing icon, title, title-override flag and
 * selection, and comparing area ID and active status only when the mode flags ask for them.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces.LayoutComparer
{
    internal sealed class TabDtoEqualityComparer : IEqualityComparer<TabDto>
    {
        private readonly bool _compareUiKeys;
        private readonly bool _compareActiveStatus;

        /// <summary>
        /// Flags are read once here, so the comparer's behavior is fixed for its lifetime.
        /// </summary>
        public TabDtoEqualityComparer(CompareLayoutMode compareLayoutMode)
        {
            _compareUiKeys = compareLayoutMode.HasFlag(CompareLayoutMode.CompareUiKeys);
            _compareActiveStatus = compareLayoutMode.HasFlag(CompareLayoutMode.CompareActiveStatus);
        }

        public bool Equals(TabDto x, TabDto y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;
            // Instances of different runtime types are never equal, even if every compared field
            // matches.
            if (x.GetType() != y.GetType())
                return false;

            if (_compareUiKeys)
            {
                if (!x.AreaId.Equals(y.AreaId))
                    return false;
            }

            if (!string.Equals(x.Base64Icon, y.Base64Icon))
                return false;
            if (!string.Equals(x.Title, y.Title))
                return false;
            if (x.IsTitleOverriden != y.IsTitleOverriden)
                return false;
            if (_compareActiveStatus && x.IsActive != y.IsActive)
                return false;

            // IsSelected is compared in every mode, unlike IsActive, which needs
            // CompareActiveStatus.
            return x.IsSelected == y.IsSelected;
        }

        /// <summary>
        /// Hashes exactly the fields Equals checks, under the same flags, so tabs that Equals
        /// treats as equal hash alike; each field is folded in by multiplying by 397 and then
        /// XOR-ing, and unchecked lets the multiplication wrap on overflow.
        /// </summary>
        public int GetHashCode(TabDto obj)
        {
            unchecked
            {
                int hashCode = 0;

                if (_compareUiKeys)
                {
                    hashCode = (hashCode * 397) ^ obj.AreaId.GetHashCode();
                }

                hashCode = (hashCode * 397) ^ (obj.Base64Icon != null ? obj.Base64Icon.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (obj.Title != null ? obj.Title.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj.IsTitleOverriden.GetHashCode();
                if (_compareActiveStatus)
                {
                    hashCode = (hashCode * 397) ^ obj.IsActive.GetHashCode();
                }
                hashCode = (hashCode * 397) ^ obj.IsSelected.GetHashCode();

                return hashCode;
            }
        }
    }
}
