/*
 * Declares the well-known preferences region under its static Key. Unlike the desktop region, it
 * takes only views, each built at the time it is added.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public sealed class PreferencesRegionBuilder : BaseWellKnownRegionBuilder
	{
		public static readonly UiKey Key = UiKey.Create("[ Preferences ]");

		public PreferencesRegionBuilder() : base(UiKey.Empty, Key)
		{
		}

		public PreferencesRegionBuilder AddView<TContent, TController, TContext, TBuilder>(ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder) where TController : class, IViewController
		{
			Guard.ArgumentIsNotNull(builder, nameof(builder));

			Add(builder.Build());

			return this;
		}
	}
}
