/*
 * Visitor that walks a docking DTO tree and gathers every TabsAreaDto it enters into TabStrips, in
 * visiting order. It enters docking areas so that nested strips are reached, and it ignores
 * individual tabs.
 */
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI
{
    public sealed class TabAreasCollector : IDockingDtoElementVisitor
    {
        public TabAreasCollector()
        {
            TabStrips = new List<TabsAreaDto>();
        }

        public List<TabsAreaDto> TabStrips { get; private set; }

        public bool VisitEnter(DockingAreaDto dockingAreaDto)
        {
            return true;
        }

        public void VisitLeave(DockingAreaDto dockingAreaDto)
        {
        }

        public bool VisitEnter(TabsAreaDto tabsAreaDto)
        {
            // Returning true lets TabsAreaDto.Accept go on to its tabs, which Visit below ignores.
            TabStrips.Add(tabsAreaDto);
            return true;
        }

        public void VisitLeave(TabsAreaDto tabsAreaDto)
        {
        }

        public void Visit(TabDto tabDto)
        {
        }
    }
}
