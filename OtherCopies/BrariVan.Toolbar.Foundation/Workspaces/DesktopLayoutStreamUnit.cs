/*
 * Bundles workspaces with two read-only lookups keyed by area: one maps an area to an app key, the
 * other to a set of tag keys. All three are stored by reference as given, with no null checks.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Workspaces
{
	public class DesktopLayoutStreamUnit
	{
		public DesktopLayoutStreamUnit(
			IEnumerable<WorkspaceDto> workspaces,
			IReadOnlyDictionary<string, string> areaToAppKeyMapping,
			IReadOnlyDictionary<string, IImmutableSet<string>> areaToTagsKeyMapping)
		{
			Workspaces = workspaces;
			AreaToAppKeyMapping = areaToAppKeyMapping;
			AreaToTagsKeyMapping = areaToTagsKeyMapping;
		}

		public IEnumerable<WorkspaceDto> Workspaces { get; }

		public IReadOnlyDictionary<string, string> AreaToAppKeyMapping { get; }

		public IReadOnlyDictionary<string, IImmutableSet<string>> AreaToTagsKeyMapping { get; }
	}
}
