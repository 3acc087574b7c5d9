/*
 * Splits one workspace's layout into per-window items. Each window becomes an item holding its DTO
 * plus only those mapping entries whose area id belongs to one of that window's tabs. The
 * inner-layout mapping is optional: when it is null, the items' inner-layout mapping is left unset
 * rather than empty.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using System.Collections.Generic;
using System.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.Extensions;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    [ManualRegistration]
    class WorkspaceToPerWindowLayoutConverter : IWorkspaceToPerWindowLayoutConverter
    {
        public IEnumerable<WindowLayoutItem> Convert(WorkspaceDto workspace, KeyValuePair<string, string>[] areaToAppKeyMapping, KeyValuePair<string, string>[] areaToInnerLayoutMap)
        {
            var layouts = new List<WindowLayoutItem>();
            foreach (var windowDto in workspace.Windows)
            {
                // Tab area ids are turned into strings so they can match the string keys of the
                // mapping arrays.
                var areaIds = windowDto.GetTabs().Select(t=>t.AreaId.ToString()).ToArray();

                var item = new WindowLayoutItem
                {
                    Dto = windowDto,
                    AreaToAppKeyMapping = GetKvpSubdictionary(areaToAppKeyMapping, areaIds)
                };
                if (areaToInnerLayoutMap != null)
                {
                     item.AreaToInnerLayoutMapping = GetKvpSubdictionary(areaToInnerLayoutMap, areaIds);
                }
                layouts.Add(item);
            }

            return layouts.ToArray();
        }

        /// <summary>
        /// DistinctBy keeps the first entry for a repeated key. Requested keys absent from data are
        /// dropped: keys [1, 2] against data with 1 and 3 give {1}. The lookup dictionary is
        /// rebuilt for every window.
        /// </summary>
        private IDictionary<string,string> GetKvpSubdictionary(KeyValuePair<string, string>[] data, IEnumerable<string> keys)
        {
            var dataDictionary = data.DistinctBy(item => item.Key).ToDictionary(item => item.Key, item => item.Value);
            return keys
                .Where(key => dataDictionary.ContainsKey(key))
                .ToDictionary(key => key, key => dataDictionary[key]);
        }
    }
}
