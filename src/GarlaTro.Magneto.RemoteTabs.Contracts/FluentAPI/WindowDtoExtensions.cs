/*
 * Read helpers that walk a window's PartsHolder tree with a visitor and return either every TabDto
 * or every TabsAreaDto, in visiting order. Each call uses a fresh collector, so results do not
 * accumulate between calls.
 */
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{
    public static class WindowDtoExtensions
    {
        public static IEnumerable<TabDto> GetTabs(this WindowDto window)
        {
            var tabsCollector = new TabsCollector();
            window.PartsHolder.Accept(tabsCollector);
            return tabsCollector.Tabs;
        }

        public static IEnumerable<TabsAreaDto> GetTabAreas(this WindowDto window)
        {
            var tabsCollector = new TabAreasCollector();
            window.PartsHolder.Accept(tabsCollector);
            return tabsCollector.TabStrips;
        }
    }
}
