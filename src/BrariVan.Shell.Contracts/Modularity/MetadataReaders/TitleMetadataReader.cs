namespace BrariVan.Shell.Contracts.Modularity.MetadataReaders
{
    using BrariVan.Shell.Contracts.Modularity.Metadata;

    /// <summary>
    /// A metadata visitor used for reading out the title from the metadatas
    /// </summary>
    public sealed class TitleMetadataReader : BaseShallowMetadataVisitor
    {
        /// <summary>
        /// Gets the string title, if any
        /// </summary>
        public string Title { get; private set; }

        /// <inheritdoc />
        public override void Visit(TitleMetadata metadata)
        {
            Title = metadata.Title;
        }
    }
}
