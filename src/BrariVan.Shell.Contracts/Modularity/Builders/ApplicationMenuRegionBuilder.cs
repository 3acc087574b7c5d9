using BrariVan.Common;

namespace BrariVan.Shell.Contracts.Modularity.Builders
{
    /// <summary>
    /// Constructs setup information about application menu.
    /// </summary>
    public sealed class ApplicationMenuRegionBuilder : BaseWellKnownRegionBuilder
    {
        /// <summary>
        /// Region key that the application menu builder registers itself under.
        /// </summary>
        public static readonly UiKey Key = UiKey.Create("[ Menu / Application Menu ]");

        /// <summary>
        /// Returns a new <see cref="ApplicationMenuRegionBuilder"/> type.
        /// </summary>
        public ApplicationMenuRegionBuilder()
            :base(UiKey.Empty, Key)
        {
        }

        /// <summary>
        /// Indicates that the region with one or more element will be added to the application menu region.
        /// </summary>
        /// <param name="builder">Provides collection of elements that must belong to a region.</param>
        public ApplicationMenuRegionBuilder AddRegion(RegionBuilder builder)
        {
            // A null builder throws before anything is added.
            Guard.ArgumentIsNotNull(builder, nameof(builder));

            // Builds the nested region at once, so later changes to the builder do not reach this
            // menu.
            Add(builder.Build());
            // Returns this builder so calls can be chained.
            return this;
        }
    }
}
