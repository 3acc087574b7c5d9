/*
 * Accumulates tab builders for one tab strip in insertion order and builds them into a TabsAreaDto
 * with a fresh id. BuildInternal requires at least one tab and rejects duplicate area ids by
 * comparing the UiKeys built from each tab's id string. Tab order in the DTO follows the order of
 * the WithTab calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Scaffolding;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{
    public class TabsBuilder<TContainer> : INestedBuilder<ScreenPartsHolderBuilder<TContainer>> 
        where TContainer: INestedBuilder
    {
        private readonly ScreenPartsHolderBuilder<TContainer> _parent;
        private readonly List<TabBuilder<TContainer>> _tabs = new List<TabBuilder<TContainer>>();

        public TabsBuilder(ScreenPartsHolderBuilder<TContainer> parent)
        {
            _parent = parent;
        }

        public TabBuilder<TContainer> WithTab(string areaId)
        {
            // Duplicates are accepted here and are rejected only when BuildInternal runs.
            var tab = new TabBuilder<TContainer>(areaId, this);
            _tabs.Add(tab);
            return tab;
        }

        internal TabsAreaDto BuildInternal()
        {
            // An empty strip fails here, which means every leaf of a built layout has at least one
            // tab.
            if (_tabs.Count == 0)
            {
                throw new InvalidOperationException("Tabs container should have at least one tab inside");
            }

            var tabs = _tabs.Select(t => t.BuildInternal()).ToArray();
            AssertEachTabHasUniqueId(tabs);
            
            return new TabsAreaDto
            {
                DockableId = UiKey.Create(),
                Tabs = tabs
            };
        }

        private static void AssertEachTabHasUniqueId(TabDto[] tabs)
        {
            // Equality is by AreaId alone: for area ids "a", "b", "a" Distinct yields 2 against 3
            // tabs, so the build throws.
            var comparer = new LambdaEqualityComparer<TabDto>(t => t.AreaId.GetHashCode(),
                (t1, t2) => t1.AreaId == t2.AreaId);
            var distinctTabsCount = tabs.Distinct(comparer).Count();
            if (distinctTabsCount != tabs.Length)
            {
                throw new InvalidOperationException("All tabs should contain unique areaIds");
            }
        }

        public ScreenPartsHolderBuilder<TContainer> Up() => _parent;

        INestedBuilder INestedBuilder.Parent() => Up();
    }
}
