using System.Collections.Generic;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
    /// <summary>
    /// Gives every tab whose id is already in use a new id, on a copy of the layout, and moves the
    /// area mappings of that tab to the new id. Other tabs and the given layout stay as they are.
    /// </summary>
    [ManualRegistration]
    internal sealed class WindowLayoutItemCoerceStrategy : IWindowLayoutItemCoerceStrategy
    {
        public WindowLayoutItem CoerceWindowTabs(WindowLayoutItem windowLayout, IEnumerable<UiKey> uiKeysInUse)
        {
            var inUse = new HashSet<UiKey>(uiKeysInUse);
            var coerced = windowLayout.MakeCopy();
            foreach (TabDto tab in coerced.Dto.GetTabs().Where(tab => inUse.Contains(tab.AreaId)).ToArray())
            {
                var oldId = tab.AreaId.ToString();
                tab.AreaId = UiKey.Create();
                var newId = tab.AreaId.ToString();

                MoveKey(coerced.AreaToAppKeyMapping, oldId, newId);
                MoveKey(coerced.AreaToInnerLayoutMapping, oldId, newId);
                MoveKey(coerced.AreaToContextsMapping, oldId, newId);
                MoveKey(coerced.AreaToTagsMapping, oldId, newId);
                MoveKey(coerced.DefaultLayouts, oldId, newId);
            }

            return coerced;
        }

        private static void MoveKey<T>(IDictionary<string, T> mapping, string oldKey, string newKey)
        {
            if (mapping != null && mapping.TryGetValue(oldKey, out var value))
            {
                mapping.Remove(oldKey);
                mapping[newKey] = value;
            }
        }
    }
}
