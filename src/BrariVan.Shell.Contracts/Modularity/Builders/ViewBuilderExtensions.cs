/*
 * Two extension helpers. WithLayout with only a state key stores layout under
 * ContentStateContainerKeyV1, using a serializer prerequisite tied to content that implements
 * IStateOriginator<TState>. WithStyle sets a ViewStyle on the implementation of any
 * BaseViewRegionBuilder and returns the same builder with its own type kept, so chaining
 * continues.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.Builders;
using GarlaTro.UI.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.StateSerialization;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
	public static class ViewBuilderExtensions
	{
		public static TBuilder WithLayout<TContent, TController, TContext, TBuilder, TState>
		(
			this ViewBuilderWithContent<TContent, TController, TContext, TBuilder> viewBuilder,
			StateKey<TState> stateKey
		)
			where TController : IController
			where TContent : IStateOriginator<TState>
		{
			Guard.ArgumentIsNotNull(viewBuilder, nameof(viewBuilder));

			// The container key is fixed, and the caller's stateKey goes to the serializer
			// prerequisite instead.
			return viewBuilder.WithLayout(WellKnownStateKeys.ContentStateContainerKeyV1, new ContentEmbeddedStateSerializerPrerequisite<TContent, TState>(stateKey));
		}

		public static TBuilder WithStyle<TBuilder>(this TBuilder builder, ViewStyle style)
			where TBuilder : BaseViewRegionBuilder
		{
			Guard.ArgumentIsNotNull(builder, nameof(builder));

			// A later call replaces an earlier style, since SetStyle only stores the value.
			builder.BuilderImplementation.SetStyle(style);
			return builder;
		}

	}
}
