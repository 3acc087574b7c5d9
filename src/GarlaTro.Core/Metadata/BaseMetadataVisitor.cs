using System;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;

namespace GarlaTro.Core.Metadata
{
    /// <summary>
    /// Defines a base implementation for a metadata visitor.
    /// </summary>
	public abstract class BaseMetadataVisitor : IMetadataVisitor
	{
        #region IMetadataVisitor Members

        /// <summary>
        ///     Enters the visit of the <see cref="T:GarlaTro.Contracts.Metadata.PrerequisiteProviderMetadata" />.
        /// </summary>
        /// <param name="metadata">
        /// A <see cref="T:GarlaTro.Contracts.Metadata.PrerequisiteProviderMetadata" /> instance to be visited.
        /// </param>
        /// <returns>
        /// <see langword="true" /> to continue visiting; otherwise, <see langword="false" />.
        /// </returns>
        public virtual Boolean VisitEnter(PrerequisiteProviderMetadata metadata)
        {
            // Every enter hook only rejects null and returns true, so the default visitor walks
            // the whole metadata tree.
            Guard.ArgumentIsNotNull(metadata, "metadata");
            return true;
        }

        /// <summary>
        ///     Leaves the visit of the <see cref="T:GarlaTro.Contracts.Metadata.PrerequisiteProviderMetadata" />.
        /// </summary>
        /// <param name="metadata">
        /// A <see cref="T:GarlaTro.Contracts.Metadata.PrerequisiteProviderMetadata" /> instance that was visited.
        /// </param>
        public virtual void VisitLeave(PrerequisiteProviderMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");
        }

        /// <summary>
        /// Enters the visit of the <see cref="BasePrerequisite" />.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> to continue visiting; otherwise, <see langword="false"/>.
        /// </returns>
        /// <param name="metadata">
        /// A <see cref="BasePrerequisite"/> instance to be visited.
        /// </param>
        public virtual Boolean VisitEnter(BasePrerequisite metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");
            return true;
        }

        /// <summary>
        /// Leaves the visit of the <see cref="BasePrerequisite" />.
        /// </summary>
        /// <param name="metadata">
        ///     A <see cref="BasePrerequisite" /> instance that was visited.
        /// </param>
        public virtual void VisitLeave(BasePrerequisite metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");
        }

        /// <summary>
        /// Enters the visit of the <see cref="T:GarlaTro.Contracts.Metadata.PrerequisiteMetadata" />.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> to continue visiting; otherwise, <see langword="false" />.
        /// </returns>
        /// <param name="metadata">
        /// A <see cref="T:GarlaTro.Contracts.Metadata.PrerequisiteMetadata" /> instance to be visited.
        /// </param>
        public virtual Boolean VisitEnter(PrerequisiteMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");
            return true;
        }

        /// <summary>
        /// Leaves the visit of the <see cref="T:GarlaTro.Contracts.Metadata.PrerequisiteMetadata" />.
        /// </summary>
        /// <param name="metadata">
        ///     A <see cref="T:GarlaTro.Contracts.Metadata.PrerequisiteMetadata" /> instance that was visited.
        /// </param>
        public virtual void VisitLeave(PrerequisiteMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");
        }

        /// <summary>
        ///     Visits the <see cref="T:GarlaTro.Contracts.Metadata.BatchStartedMetadata" />.
        /// </summary>
        /// <param name="metadata">
        ///     A <see cref="T:GarlaTro.Contracts.Metadata.BatchStartedMetadata" /> instance to be visited.
        /// </param>
        public virtual void Visit(BatchStartedMetadata metadata)
        {
            // Batch markers have a single Visit and no enter or leave pair, so they carry no
            // children to descend into.
            Guard.ArgumentIsNotNull(metadata, "metadata");
        }

        /// <summary>
        ///     Visits the <see cref="T:GarlaTro.Contracts.Metadata.BatchCompletedMetadata" />.
        /// </summary>
        /// <param name="metadata">
        ///     A <see cref="T:GarlaTro.Contracts.Metadata.BatchCompletedMetadata" /> instance to be visited.
        /// </param>
        public virtual void Visit(BatchCompletedMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");
        }

        /// <summary>
        ///     Enters the visit of the <see cref="T:GarlaTro.Contracts.Metadata.ExtensionMetadata" />.
        /// </summary>
        /// <param name="metadata">
        ///     A <see cref="T:GarlaTro.Contracts.Metadata.ExtensionMetadata" /> instance to be visited.
        /// </param>
        /// <returns>
        /// <see langword="true" /> to continue visiting the extended member metadata;
        /// otherwise, <see langword="false" />.
        /// </returns>
        public virtual Boolean VisitEnter(ExtensionMetadata metadata)
        {
            // Returning false here skips the extended member metadata and the ExtensionMetadata
            // node is still left normally.
            Guard.ArgumentIsNotNull(metadata, "metadata");
            return true;
        }

        /// <summary>
        ///     Leaves the visit of the <see cref="T:GarlaTro.Contracts.Metadata.ExtensionMetadata" />.
        /// </summary>
        /// <param name="metadata">
        ///     A <see cref="T:GarlaTro.Contracts.Metadata.ExtensionMetadata" /> instance that was visited.
        /// </param>
        public virtual void VisitLeave(ExtensionMetadata metadata)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");
        }

        #endregion
	}
}
