namespace BrariVan.Shell.Contracts.Modularity.MetadataReaders
{
    using BrariVan.Common;
    using BrariVan.Shell.Contracts.Modularity.Metadata;

    /// <summary>
    /// A metadata reader that reads style of type <typeparamref name="TStyle"/>
    /// </summary>
    /// <typeparam name="TStyle">
    /// The type of the style
    /// </typeparam>
    public sealed class StyleMetadataReader<TStyle> : BaseShallowMetadataVisitor
    {
        private TStyle _style;

        /// <summary>
        /// Gets the style
        /// </summary>
        public TStyle Style
        {
            get
            {
                return _style;
            }
        }

        /// <summary>
        /// Gets a value indicating whether has style
        /// <remarks>
        /// This flag is required as the style can be null
        /// </remarks>
        /// </summary>
        public bool HasStyle { get; private set; }

        /// <inheritdoc />
        public override void Visit<T>(ComponentStyleMetadata<T> metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");

            // A style of another type is skipped, and a null style fails the type test, so
            // HasStyle stays false for it.
            if (metadata.Style is TStyle)
            {
                HasStyle = true;
                // The cast goes through object because the compiler cannot convert T to TStyle
                // directly.
                _style = (TStyle)(object)metadata.Style;
            }
        }
    }
}
