namespace BrariVan.Shell.Contracts.Modularity.MetadataReaders
{
    using BrariVan.Shell.Contracts.Modularity.Metadata;

    /// <summary>
    /// A metadata reader that parses out the position from the <see cref="OrderMetadata"/>.
    /// </summary>
    public sealed class PositionMetadataReader : BaseShallowMetadataVisitor
    {
        /// <summary>
        /// Gets the position if any
        /// </summary>
        public long? Position { get; private set; }

        /// <inheritdoc />
        public override void Visit(OrderMetadata metadata)
        {
            // The last order metadata visited wins; null means no order metadata was seen.
            Position = metadata.Order;
        }
    }
}
