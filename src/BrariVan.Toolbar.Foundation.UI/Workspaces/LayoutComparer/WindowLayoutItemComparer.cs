/*
 * Decides whether two window layout items are equal and hashes them consistently, for layout
 * comparison. The constructor reads the CompareLayoutMode flags once into booleans. Each flag
 * turns on one mapping check: app keys and inner layouts are compared ordinally, while context ids
 * and tags are compared as sets. The window DTO is always compared through the injected comparer.
 * ConsiderEmptyEqualToNull makes a null item equal to an item with no DTO, and it is also passed
 * to the dictionary and set comparisons. GetHashCode folds in the same parts that Equals checks,
 * under the same flags.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutComparer;
using BrariVan.Toolbar.Foundation.Workspaces;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces.LayoutComparer
{
    internal class WindowLayoutItemComparer : IEmptyAndEqualityComparer<WindowLayoutItem>
    {
        private readonly IEmptyAndEqualityComparer<GarlaTro.Magneto.RemoteTabs.Contracts.Model.WindowDto> _windowComparer;
        /// <summary>
        /// Flags are fixed at construction, so one comparer instance always applies the same
        /// comparison mode.
        /// </summary>
        private readonly bool _considerEmptyEqualToNull;
        private readonly bool _compareAreaToAppKeyMapping;
        private readonly bool _compareAreaToInnerLayoutMapping;
        private readonly bool _compareAreaToContextIdsMapping;
        private readonly bool _compareAreaToTagsMapping;

        public WindowLayoutItemComparer(
            IEmptyAndEqualityComparer<GarlaTro.Magneto.RemoteTabs.Contracts.Model.WindowDto> windowComparer,
            CompareLayoutMode compareLayoutMode)
        {
            _windowComparer = windowComparer;
            _compareAreaToAppKeyMapping = compareLayoutMode.HasFlag(CompareLayoutMode.CompareAreaToAppKeyMapping);
            _compareAreaToInnerLayoutMapping = compareLayoutMode.HasFlag(CompareLayoutMode.CompareAreaToInnerLayoutMapping);
            _compareAreaToContextIdsMapping = compareLayoutMode.HasFlag(CompareLayoutMode.CompareAreaToContextIdsMapping);
            _compareAreaToTagsMapping = compareLayoutMode.HasFlag(CompareLayoutMode.CompareAreaToTagsMapping);
            _considerEmptyEqualToNull = compareLayoutMode.HasFlag(CompareLayoutMode.ConsiderEmptyEqualToNull);
        }
        public bool Equals(WindowLayoutItem x, WindowLayoutItem y)
        {
            // Two nulls end here as equal, so IsEmpty below is only reached with one non-null
            // item.
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
            {
                // With the flag set, a null item equals a non-null item whose Dto is null. If the
                // flag is not set, null never equals an item.
                if (_considerEmptyEqualToNull)
                    return IsEmpty(x ?? y);
                return false;
            }
            // Checks run from cheapest to costliest and stop at the first mismatch. Area keys and
            // app keys compare case-sensitively.
            if (_compareAreaToAppKeyMapping && !x.AreaToAppKeyMapping.EqualDictionaries(y.AreaToAppKeyMapping,
                    StringComparer.Ordinal, _considerEmptyEqualToNull))
                return false;
            if (_compareAreaToInnerLayoutMapping && !x.AreaToInnerLayoutMapping.EqualDictionaries(
                    y.AreaToInnerLayoutMapping, StringComparer.Ordinal,
                    _considerEmptyEqualToNull))
                return false;
            // Context arrays are reduced to sets of their Id values first. Other context fields,
            // order and repeated ids do not affect equality.
            if (_compareAreaToContextIdsMapping && !ConvertToOnlyIdsMapping(x.AreaToContextsMapping).EqualDictionaries(
                    ConvertToOnlyIdsMapping(
                        y.AreaToContextsMapping), ComparerHelper.CreateImmutableSetEqualityComparer<string>(null, _considerEmptyEqualToNull), _considerEmptyEqualToNull))
                return false;
            if (_compareAreaToTagsMapping && !x.AreaToTagsMapping.EqualDictionaries(y.AreaToTagsMapping,
                    ComparerHelper.CreateImmutableSetEqualityComparer<string>(null, _considerEmptyEqualToNull),
                    _considerEmptyEqualToNull))
                return false;
            // The DTO is compared whatever the flags, so two items with equal mappings but
            // different DTOs are unequal.
            if (!_windowComparer.Equals(x.Dto, y.Dto))
                return false;
            return true;
        }

        /// <summary>
        /// Folds in only the parts that Equals checks under the same flags, so items that compare
        /// equal get equal hashes. Each step multiplies by 397 and xors in the next part, and
        /// unchecked lets the product wrap. With no mapping flags set, the result is (0 * 397) ^ h,
        /// which is just the DTO hash h.
        /// </summary>
        public int GetHashCode(WindowLayoutItem obj)
        {
            unchecked
            {
                var hashCode = 0;
                if (_compareAreaToAppKeyMapping)
                    hashCode = (hashCode * 397) ^
                               obj.AreaToAppKeyMapping.GetDictionaryHashCode();
                if (_compareAreaToInnerLayoutMapping)
                    hashCode = (hashCode * 397) ^
                               obj.AreaToInnerLayoutMapping.GetDictionaryHashCode();
                if (_compareAreaToContextIdsMapping)
                    hashCode = (hashCode * 397) ^ ConvertToOnlyIdsMapping(obj.AreaToContextsMapping).GetDictionaryHashCode(
                        ComparerHelper.CreateImmutableSetEqualityComparer<string>(null, _considerEmptyEqualToNull));
                if (_compareAreaToTagsMapping)
                    hashCode = (hashCode * 397) ^ obj.AreaToTagsMapping.GetDictionaryHashCode(
                        ComparerHelper.CreateImmutableSetEqualityComparer<string>(null, _considerEmptyEqualToNull));
                hashCode = (hashCode * 397) ^ _windowComparer.GetHashCode(obj.Dto);
                return hashCode;
            }
        }

        public bool IsEmpty(WindowLayoutItem arg)
        {
            // Emptiness depends only on the DTO. Mappings are ignored, so an item with mappings
            // but no DTO still counts as empty.
            return arg.Dto == null;
        }

        private static IDictionary<string, IImmutableSet<string>> ConvertToOnlyIdsMapping(
            IDictionary<string, PlexusContextDto[]> source)
        {
            // Each area keeps its key, and its contexts collapse into an immutable hash set of
            // ids. For example, contexts with ids a, b, a become {a, b}.
            return source.ToDictionary(kvp => kvp.Key, 
                kvp => (IImmutableSet<string>)kvp.Value.Select(ctx => ctx.Id).ToImmutableHashSet());
        }
    }
}
