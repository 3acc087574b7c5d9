/*
 * Declares the well-known menu or ribbon region under its static Key. It accepts only general
 * regions, each built as it is added.
 */
using BrariVan.Common;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public sealed class MenuRegionBuilder : BaseWellKnownRegionBuilder
	{
		public static readonly UiKey Key = UiKey.Create("[ Menu / Ribbon ]");

		public MenuRegionBuilder() : base(UiKey.Empty, Key)
		{
		}

		public MenuRegionBuilder AddRegion(RegionBuilder builder)
		{
			Guard.ArgumentIsNotNull(builder, nameof(builder));

			Add(builder.Build());

			return this;
		}
	}
}
