/*
 * Declares the well-known desktop region, identified by the static Key, and lets views and view
 * regions be placed in it.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.Builders;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public sealed class DesktopRegionBuilder : BaseWellKnownRegionBuilder
	{
		public static readonly UiKey Key = UiKey.Create("[ Desktop ]");

		/// <summary>
		/// Passes UiKey.Empty and the static Key to the base well-known region builder.
		/// </summary>
		public DesktopRegionBuilder() : base(UiKey.Empty, Key)
		{
		}

		/// <summary>
		/// The given builder is built at the time of the call and its result added. Returning this
		/// allows the calls to be chained.
		/// </summary>
		public DesktopRegionBuilder AddView<TContent, TController, TContext, TBuilder>(ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder) where TController : class, IViewController
		{
			Guard.ArgumentIsNotNull(builder, nameof(builder));

			Add(builder.Build());

			return this;
		}

		public DesktopRegionBuilder AddViewRegion<TContent>(ViewRegionBuilderWithContent<TContent> builder)
		{
			Guard.ArgumentIsNotNull(builder, nameof(builder));

			Add(builder.Build());

			return this;
		}
	}
}
