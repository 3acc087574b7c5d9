/*
 * Builds the well-known work-area region, identified by a fixed key, and collects the views added
 * to it.
 */
using BrariVan.Common;
using GarlaTro.UI.Contracts.Modularity.Builders;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
    public sealed class WorkAreaRegionBuilder : BaseWellKnownRegionBuilder
    {
        public static readonly UiKey Key = UiKey.Create("[ Work area ]");

        public WorkAreaRegionBuilder()
            : base(UiKey.Empty, Key)
        {
        }

        public WorkAreaRegionBuilder AddView<TContent, TController, TContext, TBuilder>(ViewBuilderWithContent<TContent, TController, TContext, TBuilder> builder)
            where TController : class, Controllers.IViewController
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            // Builds the given view builder, adds the result, and returns this region builder for
            // chaining.
            Add(builder.Build());

            return this;
        }
    }
}
