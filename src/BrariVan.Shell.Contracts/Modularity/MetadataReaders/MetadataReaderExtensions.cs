namespace BrariVan.Shell.Contracts.Modularity.MetadataReaders
{
    using BrariVan.Common;
    using BrariVan.Shell.Contracts.Modularity.Metadata;

    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    /// Exntensions for the metdata readers to allow for a fluent API.
    /// </summary>
    public static class MetadataReaderExtensions
    {
        /// <summary>
        /// Visits the permission metadatas of a given component to concat (AND) all prerequisite expressions
        /// </summary>
        /// <param name="metadata">
        /// The meta data.
        /// </param>
        /// <returns>
        /// The <see cref="BasePrerequisiteExpression"/>.
        /// </returns>
        public static BasePrerequisiteExpression ReadPermission(this BaseUiMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");

            // A new reader is used on each call, so repeated reads never fold in permissions from
            // an earlier visit.
            PermissionMetadataReader reader = new PermissionMetadataReader();
            metadata.Accept(reader);

            return reader.Permission;
        }

        /// <summary>
        /// Visits the permission metadatas of a given component to concat (AND) all observable prerequisite expressions.
        /// </summary>
        /// <param name="metadata">
        /// The metadata.
        /// </param>
        /// <returns>
        /// The <see cref="BasePrerequisiteExpression"/>.
        /// </returns>
        public static BasePrerequisiteExpression ReadObservablePermission(this BaseUiMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");

            // This repeats the visit done by ReadPermission; calling both walks the metadata
            // twice.
            PermissionMetadataReader reader = new PermissionMetadataReader();
            metadata.Accept(reader);

            return reader.ObservablePermission;
        }
    }
}
