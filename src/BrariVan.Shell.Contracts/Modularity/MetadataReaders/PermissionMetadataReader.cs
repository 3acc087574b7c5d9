namespace BrariVan.Shell.Contracts.Modularity.MetadataReaders
{
    using BrariVan.Common;
    using BrariVan.Shell.Contracts.Modularity.Metadata;

    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    /// A metadata reader that visits the permission metadatas and concats (AND) them into a prerequisite expression
    /// </summary>
    public sealed class PermissionMetadataReader : BaseShallowMetadataVisitor
    {
        /// <summary>
        /// Both stay null until a permission metadata is visited, and the getters then report
        /// TruePrerequisite, so no permission metadata means allowed.
        /// </summary>
        private BasePrerequisiteExpression _permission;
        private BasePrerequisiteExpression _observablePermission;

        /// <summary>
        /// Gets the result of the visits
        /// </summary>
        public BasePrerequisiteExpression Permission
        {
            get
            {
                return _permission ?? TruePrerequisite.Value;
            }
        }

        /// <summary>
        /// Gets the <see cref="Permission"/> expression that also include the observable prerequisites.
        /// </summary>
        public BasePrerequisiteExpression ObservablePermission
        {
            get
            {
                return _observablePermission ?? TruePrerequisite.Value;
            }
        }

        /// <inheritdoc />
        public override void Visit(PermissionComponentMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");

            // Each visit ANDs its expression onto the running result, so two permission metadatas
            // A and B give A AND B.
            _permission &= metadata.RequiredPrerequisiteExpression;
            _observablePermission &= metadata.ObservablePrerequisiteExpression;
        }
    }
}
