/*
 * Declares storage access for migrating layouts, which are identified by string ids. Members cover
 * emptiness, window ids and update date per layout, whether migration is required, marking it
 * applied with a toolbar version string, a full dump, deletion and renaming.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PersonaToPerWindowMigration
{
	internal interface ILayoutMigrationRepository
	{
		Task<bool> IsEmptyLayout(string layoutId);
		Task<string[]> GetLayoutWindowIds(string layoutId);
		Task<DateTime?> GetLayoutUpdateDate(string layoutId);
		Task<bool> IsMigrationRequired();
		Task SetMigrationApplied(string toolbarVersion);
		Task<bool> IsRoamingLayout();
		Task<string> GetFullLayoutDump();
		Task DeleteLayouts(IEnumerable<string> layoutIds);
		Task SetLayoutNames(Dictionary<string, string> layoutNames);
	}
}
