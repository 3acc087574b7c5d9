/*
 * Walks a docking DTO tree and removes, from each tabs area, every tab whose area id is in the
 * given set, changing the DTOs in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;

internal class RemoveTabsFromWindowVisitor : IDockingDtoElementVisitor
{
    private readonly HashSet<UiKey> _tabsToRemove;

    public RemoveTabsFromWindowVisitor(HashSet<UiKey> tabsToRemove)
    {
        // A null set is rejected here, so the visit methods never need to check for it.
        _tabsToRemove = tabsToRemove ?? throw new ArgumentNullException(nameof(tabsToRemove));
    }

    public bool VisitEnter(DockingAreaDto dockingAreaDto) => true;

    public void VisitLeave(DockingAreaDto dockingAreaDto) { }

    public bool VisitEnter(TabsAreaDto tabsAreaDto)
    {
        // The Any check leaves Tabs untouched when nothing matches, so unaffected areas keep their
        // original array instance.
        if (tabsAreaDto.Tabs.Any(t => _tabsToRemove.Contains(t.AreaId)))
        {
            tabsAreaDto.Tabs = tabsAreaDto.Tabs.Where(t => !_tabsToRemove.Contains(t.AreaId)).ToArray();
        }

        return false;
    }

    public void VisitLeave(TabsAreaDto tabsAreaDto) { }

    public void Visit(TabDto tabDto) { }
}
