/*
 * Closes the generic region builder over IRegionController for general-purpose regions, such as
 * those passed to MenuRegionBuilder.AddRegion.
 */
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public sealed class RegionBuilder : RegionBuilder<IRegionController, RegionBuilder>
	{
		public RegionBuilder()
		{
		}
	}
}
