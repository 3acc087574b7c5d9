namespace GarlaTro.Contracts.Metadata
{
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    /// Defines interface to be implemented by metadata visitors.
    /// </summary>
    public interface IMetadataVisitor
    {
        /// <summary>
        /// Visits the specified metadata when entering the BeginVisit child metadata collection.
        /// </summary>
        /// <param name="metadata">The meta data.</param>
        /// <returns>False if visiting the children should be stopped; otherwise True.</returns>
        bool VisitEnter(PrerequisiteProviderMetadata metadata);

        /// <summary>
        /// Called when finished visiting the child metadata collection.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        void VisitLeave(PrerequisiteProviderMetadata metadata);

        /// <summary>
        /// Visits the specified prerequisite meta data when entering the BeginVisit child metadata collection.
        /// </summary>
        /// <param name="metadata">The meta data.</param>
        /// <returns>False if visiting the children should be stopped; otherwise True.</returns>
        bool VisitEnter(PrerequisiteMetadata metadata);

        /// <summary>
        /// Called when finished visiting the child metadata collection.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        void VisitLeave(PrerequisiteMetadata metadata);

        /// <summary>
        /// Visits the specified metadata when entering the BeginVisit child metadata collection.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <returns>
        /// false if visiting the children should be stopped; otherwise true.
        /// </returns>
        bool VisitEnter(BasePrerequisite metadata);

        /// <summary>
        /// Called when finished visiting the child metadata collection.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        void VisitLeave(BasePrerequisite metadata);

        /// <summary>
        /// Visits the specified metadata.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        void Visit(BatchStartedMetadata metadata);

        /// <summary>
        /// Visits the specified metadata.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        void Visit(BatchCompletedMetadata metadata);

        /// <summary>
        /// Visits the specified metadata when entering the BeginVisit child metadata collection.
        /// </summary>
        /// <param name="metadata">The meta data.</param>
        /// <returns>False if visiting the children should be stopped; otherwise True.</returns>
        bool VisitEnter(ExtensionMetadata metadata);

        /// <summary>
        /// Called when finished visiting the child metadata collection.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        void VisitLeave(ExtensionMetadata metadata);
    }
}
