/*
 * Bundles one WorkspaceDto with two lists of area-keyed string pairs, one from areas to app keys
 * and one from areas to inner layouts, in a read-only object.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.LayoutSharing
{
	public class PartialWorkspaceDto
	{
		/// <summary>
		/// The arrays are kept as the references passed in, so duplicate or null entries stay; the
		/// get-only properties can only be set here.
		/// </summary>
		public PartialWorkspaceDto(WorkspaceDto workspaceDto, KeyValuePair<string, string>[] areaToAppKeysMapping, KeyValuePair<string, string>[] areaToInnerLayoutsMapping)
		{
			this.WorkspaceDto = workspaceDto;
			this.AreaToAppKeysMapping = areaToAppKeysMapping;
			this.AreaToInnerLayoutsMapping = areaToInnerLayoutsMapping;
		}

		public WorkspaceDto WorkspaceDto { get; }
		public KeyValuePair<string, string>[] AreaToAppKeysMapping { get; }
		public KeyValuePair<string, string>[] AreaToInnerLayoutsMapping { get; }
	}
}
