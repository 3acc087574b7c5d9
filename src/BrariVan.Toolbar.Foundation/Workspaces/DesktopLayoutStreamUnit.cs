using System.Collections.Generic;
using System.Collections.Immutable;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Workspaces
{
    public class DesktopLayoutStreamUnit
    {
        /// <summary>
        /// Stores the given collections as they are; nothing is copied or null-checked here.
        /// </summary>
        public DesktopLayoutStreamUnit(IEnumerable<WorkspaceDto> workspaces, IReadOnlyDictionary<string, string> areaToAppKeyMapping, IReadOnlyDictionary<string, IImmutableSet<string>> areaToTagsKeyMapping)
        {
            Workspaces             = workspaces;
            AreaToAppKeyMapping    = areaToAppKeyMapping;
            AreaToTagsKeyMapping = areaToTagsKeyMapping;
        }

        /// <summary>
        /// Each workspace refers to areas by id, and the two mappings below resolve those ids to an
        /// app key and to a tag set.
        /// </summary>
        public IEnumerable<WorkspaceDto> Workspaces { get; }

        /// <summary>
        /// Contains the mapping between a unique Id for an area (see AppAreaDescription
        /// instances in the layout json dto collection returned by GetLayoutJsonDescriptions) and an app key,
        /// which (after doing a lookup in the known apps, should resolve to an app type)
        /// </summary>
        public IReadOnlyDictionary<string, string> AreaToAppKeyMapping { get; }

        /// <summary>
        /// Maps each area to custom tags. See <see cref="PerWindowLayoutStreamUnit.WindowLayoutItems"/>
        /// </summary>
        public IReadOnlyDictionary<string, IImmutableSet<string>> AreaToTagsKeyMapping { get; }
    }
}
