using System.Threading.Tasks;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts
{
    /// <summary>
    /// Interface for pre-requisite repository controller.
    /// </summary>
    public interface IPrerequisiteRepositoryController : IPrerequisiteRepository
    {
        /// <summary>
        /// Gets the is prerequisite provider completed.
        /// </summary>
        /// <param name="prerequisite">The prerequisite.</param>
        bool GetIsPrerequisiteProviderCompleted(BasePrerequisite prerequisite);

        /// <summary>
        /// Completes the prerequisite provider.
        /// </summary>
        /// <param name="prerequisite">The prerequisite.</param>
        void CompletePrerequisiteProvider(BasePrerequisite prerequisite);

        /// <summary>
        /// Stops this repository.
        /// </summary>
        void Stop();

        /// <summary>
        /// Starts a new metadata batch.
        /// </summary>
        /// <remarks>
        /// All metadata processed after this call will be buffered until
        /// <see cref="CompleteMetadataBatch"/> is called.
        /// </remarks>
        void StartNewMetadataBatch();

        /// <summary>
        /// Completes all metadata processing which was buffered after the
        /// call of <see cref="StartNewMetadataBatch"/>.
        /// </summary>
        void CompleteMetadataBatch();

        /// <summary>
        /// Processes the metadata. Metadata might be buffered until
        /// <see cref="CompleteMetadataBatch"/> is called.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        void ProcessMetadata(BaseMetadata metadata);

        /// <summary>
        /// Closes this repository asynchronously.
        /// </summary>
        Task CloseAsync();
    }
}
