/*
 * Visitor that walks a docking layout tree and gives every docking area and tabs area a fresh id.
 * It also gives a fresh id to each tab whose area id is already in use. Each tab rename is
 * recorded as new id to old id, and the matching area layout is re-keyed to the new id, so the
 * tree and its layouts stay consistent.
 */
using System.Collections.Generic;
using System.Linq;

using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts.Extensions;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
	public sealed class TabsDeduplicator : IDockingDtoElementVisitor
    {
		readonly HashSet<UiKey> _existingTabsLookup;
        readonly Dictionary<UiKey, UiKey> _coercedTabIdToInitialTabIdMap = new Dictionary<UiKey, UiKey>();
	    private readonly Dictionary<UiKey, SerializedRemoteAreaLayout> _initialTabIdToAreaLayoutMap;

	    public TabsDeduplicator(IEnumerable<UiKey> existingTabs, IEnumerable<SerializedRemoteAreaLayout> areaLayouts)
        {
            _existingTabsLookup = new HashSet<UiKey>(existingTabs);

            // ToDictionary throws on a repeated key, so the layouts are first narrowed to one per
            // AreaId.
            areaLayouts = areaLayouts.DistinctBy(area => area.AreaId);

	        _initialTabIdToAreaLayoutMap = areaLayouts.ToDictionary(innerLayout => innerLayout.AreaId, innerLayout => innerLayout);
	    }

	    public TabsDeduplicator(IEnumerable<UiKey> existingTabs) : this(existingTabs, Enumerable.Empty<SerializedRemoteAreaLayout>())
	    {
	    }
		
		public bool VisitEnter(DockingAreaDto dockingAreaDto)
        {
			CoerceDockableArea(dockingAreaDto);

			return true;
		}

        static void CoerceDockableArea(DockableDto dockableDto)
        {
	        dockableDto.DockableId = UiKey.Create();
	    }

        public void VisitLeave(DockingAreaDto dockingAreaDto)
        {
        }

		public bool VisitEnter(TabsAreaDto tabsAreaDto)
        {
			CoerceDockableArea(tabsAreaDto);

			return true;
		}

		public void VisitLeave(TabsAreaDto tabsAreaDto)
        {
		}

		public void Visit(TabDto tabDto)
        {
			// The lookup is never updated, so every tab carrying an existing id is renamed, each
			// with its own new key.
			if (_existingTabsLookup.Contains(tabDto.AreaId))
            {
				var coercedTabId = UiKey.Create();
				_coercedTabIdToInitialTabIdMap.Add(coercedTabId, tabDto.AreaId);

                SerializedRemoteAreaLayout remoteWindowLayout;
			    // The layout must be found under the old id before the tab's AreaId is overwritten
			    // below. The dictionary stays keyed by the old id.
			    if (_initialTabIdToAreaLayoutMap.TryGetValue(tabDto.AreaId, out remoteWindowLayout))
			    {
			        remoteWindowLayout.ChangeAreaId(coercedTabId);
			    }
                
				tabDto.AreaId = coercedTabId;
			}
		}

		public Dictionary<UiKey, UiKey> CoercedTabIdToInitialTabIdMap { get { return _coercedTabIdToInitialTabIdMap; } }
    }
}
